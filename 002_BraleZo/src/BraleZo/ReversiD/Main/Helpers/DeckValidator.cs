/*
 * Keeps MutableCopy results of a deck type list's card box and of every deck, so deck-editing
 * changes land on these working lists and not on the list model passed in. Change methods update
 * the box and the decks together, and ChangeCardDeck then recomputes each box card's IsBusy from
 * deck membership. Query methods answer membership and leader use by scanning all held decks.
 * IsCreatableNormalDeck greedily fills a throwaway NORMAL deck to see whether one can be
 * completed.
 */
using System;
using UniLinq;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Helpers
{
	// 「デッキ」の新規作成および編集に関する機能に対応した状態管理クラス
	public class DeckValidator
	{
		// カードリスト
		private MutableCardBoxModel mCardBox;

		// デッキ型の一覧
		public DeckTypeInfoModel NormalDeckTypeInfo { get; private set; }
		
		// 全てのデッキ一覧の参照
		private List<MutableCardDeckModel> mAllDecks;

		/// <summary>
		/// Only lists whose updated card box deck type is UNKNOWN or NORMAL are accepted; any other
		/// type throws.
		/// </summary>
		public DeckValidator ( MutableCardDeckTypeListModel deckTypeList ) {
			DeckType type = deckTypeList.GetUpdatedCardBoxDeckType();
			if ( type != DeckType.UNKNOWN && type != DeckType.NORMAL ) {
				throw new Exception( "Invalid deckTypeList >> " + type );
			}

			// カードリストは編集終了まで変更しないようにするためコピー
			this.mCardBox = deckTypeList.CardBox.MutableCopy();		
			this.mCardBox.SortOrder = CardSort.COST;
			this.mCardBox.Reverse ();
			
			// デッキ一覧を編集終了まで変更しないようにするためコピー
			this.mAllDecks = deckTypeList.GetAllDecks().Select((MutableCardDeckModel deck) => {
				// Each deck becomes its MutableCopy, and later edits act on these list entries.
				return deck.MutableCopy();
			}).ToList();
			
			// NORMAL デッキを作成できるかチェックする用
			this.NormalDeckTypeInfo = deckTypeList.NormalDeckTypeInfo;
		}

		// カードの変更をデッキに返映する
		public void ChangeCardDeck(MutableCardDeckModel newDeck) {
			// 更新
			int index = this.mAllDecks.FindIndex((MutableCardDeckModel item) => {
				// A deck is matched by the pair of Type and No. When nothing matches, index is -1
				// and no deck is replaced, but IsBusy is still recomputed below.
				return (item.Type == newDeck.Type && item.No == newDeck.No);
			});
			if (0 <= index) {
				this.mAllDecks[index] = newDeck.MutableCopy();
			}
			
			// inUseを更新
			foreach (MutableCardModel card in this.mCardBox) {
				// A card is busy when any held deck's box contains its UqId, which per
				// GetIncludeDeck also covers leader cards; every deck is scanned for each card.
				card.IsBusy = (this.GetIncludeDeck(card) != null);
			}
		}
		
		// カードを持っているか判定するプロパティ
		public bool ExistCard(string uqId) {
			// SearchIndexByUqId gives a negative index when the card is absent.
			return (0 <= this.mCardBox.SearchIndexByUqId(uqId));
		}

		// 元になるカードボックスからカードを削除
		public void RemoveCardByUqId( string uqId ) {
			// The card is dropped from the box and from each deck, so no deck keeps a card the box
			// no longer has.
			this.mCardBox.RemoveCardByUqId(uqId);
			foreach (MutableCardDeckModel deck in this.mAllDecks) {
				deck.RemoveCardByUqId (uqId);
			}
		}
		
		// カードを置き換える
		public void ChangeCard(ImmutableCardModel before, MutableCardModel after) {
			this.mCardBox.ChangeCard (before, after);
			this.mCardBox.Reverse ();
			foreach (MutableCardDeckModel deckModel in this.mAllDecks) {
				deckModel.ChangeCard (before, after);
			}
		}

		// リーダーカードに使用中かどうかのフラグ
		public bool IsUsingLeaderCard( ImmutableCardModel card ) {
			if (card == null) {
				return false;
			}
			// Matches by UqId against every deck's leader; decks without a leader are left out by
			// GetAllLeaderCards.
			return this.GetAllLeaderCards().Any(item => card.UqId == item.UqId);
		}
		
		// リーダーカードに使用時、使用しているデッキ名（１つのみ）
		public string GetUsingDeckNameAsLeader(ImmutableCardModel card) {
			if( card == null) {
				return null;
			}
			
			// Returns the name of the first deck in list order whose leader UqId matches; later
			// matches are ignored.
			foreach( ImmutableCardDeckModel deck in this.mAllDecks ) {
				if (card.UqId == deck.LeaderCardUqId) {
					return deck.GetDeckNameDescrption();
				}
			}
			
			return null;
		}
		
		// カードが使用されているデッキを取得
		public ImmutableCardDeckModel GetIncludeDeck (ImmutableCardModel card) {
			// Returns the first deck whose box holds the UqId. card must not be null, since UqId
			// is read without a check.
			foreach( ImmutableCardDeckModel deck in this.mAllDecks ) {
				int foundIndex = deck.CardBox.SearchIndexByUqId( card.UqId );  // リーダーカード含めてチェック
				if ( foundIndex >= 0 ) {
					return deck;
				}
			}
			return null;
		}
		
		// カードが使用されているデッキ名（１つのみ）
		public string GetUsingDeckName(ImmutableCardModel card) {
			if( null == card ) {
				return null;
			}
				
			ImmutableCardDeckModel deck = this.GetIncludeDeck( card );
			if ( deck != null ) {
				return deck.GetDeckNameDescrption();
			}else {
				// No containing deck while IsBusy is set means the flag and the decks disagree;
				// this logs an error and returns "??" instead of null.
				if ( card.IsBusy ) {
					UnityEngine.Debug.LogError( card.UqId + "\nデッキで使用中にもかかわらずデッキ情報が見つかりませんでした。データに不整合があります" );
					return "??";
				}
			}
			
			return null;
		}
		
		// `NORMAL` デッキが構成可能かどうかを判定
		public bool IsCreatableNormalDeck(List<ImmutableCardModel> excepts) {
			// 箱の中のカードから編成できるか探す
			bool result = false;
			// The trial deck is numbered 1, uses the stored type info, and is never added to the
			// held decks.
			MutableCardDeckModel deck = new MutableCardDeckModel (DeckType.NORMAL, 1, this.NormalDeckTypeInfo);
			foreach (ImmutableCardModel card in this.mCardBox) {
				// Cards listed in excepts are skipped by UqId; excepts must not be null.
				ImmutableCardModel matched = excepts.FirstOrDefault (expect => expect.UqId == card.UqId);
				if (null != matched) {
					continue;
				}

				// Only cards the trial deck reports as OK are added, and the first one added also
				// becomes the leader.
				CardDisableReason reason = deck.SelectableCard (card);
				if (CardDisableReason.OK == reason) {
					deck.AddCard (card);
					// リーダーは設定しなくても良い
					if (deck.GetLeaderCard () == null) {
						// 何度もリーダー変更しないために、1枚目のカードを設定
						deck.ChangeLeaderCard(card.UqId);	
					}
				}

				// Completeness is checked after every box card, so the loop stops as soon as no
				// incomplete reasons remain. With an empty box the result stays false.
				IList<IncompleteDeckReason> reasons =  deck.GetIncompleteReasons();
				result = reasons.Count == 0;
				if (result) {
					break;
				}
			}
			return result;
			
		}
		
		// テスト用
		public bool Test_IsAllDecksEmpty() {
			foreach (ImmutableCardDeckModel deck in this.mAllDecks) {
				if (deck.IsEmpty () == false) {
					return false;
				}
			}
			return true;
		}
		
		public int Test_CardCount() {
			return mCardBox.Count;
		}
		
		public int Test_LeaderCardCount() {
			return GetAllLeaderCards ().Count;
		}
		
		/// <summary>
		/// Collects each deck's leader card and skips decks without one, so a card leading two
		/// decks appears twice.
		/// </summary>
		private List<ImmutableCardModel> GetAllLeaderCards() {
			List<ImmutableCardModel> allLeaderCardsList = new List<ImmutableCardModel> ();
			
			foreach (ImmutableCardDeckModel deck in this.mAllDecks) {
				ImmutableCardModel card = deck.GetLeaderCard ();
				if (card != null) {
					allLeaderCardsList.Add (card);
				}
			}
			return allLeaderCardsList;
		}
		

	}
}
