/*
 * Holds the player's card box and every deck list parsed from one JSON response, and rewrites each
 * card's Cost, ATK and HP to match the selected deck type. Parse builds the box, snapshots each
 * card's base stats into mBackUpCards, creates a deck list for each deck key present, gathers the
 * decks of mDeckDics into mAllDeckList, and then selects the target type. A type switch first
 * restores the snapshot and only then applies the new type's values, so adjustments from two types
 * never stack. Usage and leader lookups scan mAllDeckList, which holds no trial decks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public class DeckValidator
    {
        /// <summary>
        /// A copy of the parsed box whose cards get the selected type's stats and are kept sorted
        /// by cost.
        /// </summary>
        private CardBoxModel	mCostOrderCardBox;
		/// <summary>
		/// NORMAL is always set by Parse. CUP and CLASS_MATCH appear only when their JSON keys are
		/// present. The trial list is held separately in TrialDeckList.
		/// </summary>
		private Dictionary<DeckType, CardDeckListModel> mDeckDics = new Dictionary<DeckType, CardDeckListModel>();
		/// <summary>
		/// Filled once in Parse from mDeckDics. ChangeCardDeck replaces entries in place but never
		/// appends.
		/// </summary>
		private List<CardDeckModel> mAllDeckList					= new List<CardDeckModel>();
        
		/// <summary>
		/// デッキ候補カードの元情報を記録しておく
		/// </summary>
		/// <typeparam name="string">カードの一意ID</typeparam>
		/// <typeparam name="BackUpCard">バックアップしておくパラメータセット</typeparam>
		private Dictionary<string, BackUpCard> mBackUpCards = new Dictionary<string, BackUpCard>();

		/// <summary>
		/// Parsing runs immediately, and the requested deck type is selected as its last step.
		/// </summary>
		public DeckValidator(DeckType deckType, JSONNode node)
        {
			Parse(deckType, node);
		}

        /// <summary>
        /// 現在のカードボックス情報
        /// </summary>
        public ICardBox CardBox									{ get { return mCostOrderCardBox; } }

		/// <summary>
		/// 現在選択中のデッキを編集可能か
		/// </summary>
		public bool EditableTargetDeckType						{ get { return DeckHelper.EditableDeckType(TargetDeckType); } }

		/// <summary>
		/// 現在選択中のデッキタイプ
		/// </summary>
		public DeckType TargetDeckType							{ get; private set; }

		/// <summary>
		/// 現在選択中のデッキリスト
		/// </summary>
		public CardDeckListModel TargetDeckList					{ get; private set; }

		/// <summary>
		/// カップ戦デッキが作成されているか
		/// </summary>
		/// <value><c>true</c> if has cup deck list; otherwise, <c>false</c>.</value>
		public bool HasCupDeckList								{ get { return mDeckDics.ContainsKey(DeckType.CUP); } }

		/// <summary>
		/// クラスマッチデッキが存在するか
		/// </summary>
		public bool HasClassMatchDeckList						{ get { return mDeckDics.ContainsKey(DeckType.CLASS_MATCH); } }

		/// <summary>
		/// トライアル戦デッキが存在するか
		/// </summary>
		public bool HasTrialDeckList							{ get { return TrialDeckList != null && TrialDeckList.DeckCount > 0; } }

		/// <summary>
		/// トライアルデッキ
		/// </summary>
		public CardDeckListModel TrialDeckList					{ get; private set; }

		/// <summary>
		/// スタックデッキの状態を表す情報
		/// </summary>
		public StockDeckStatusModel StockDeckStatus				{ get; set; }

        /// <summary>
        /// 表示するデッキの更新を行う
        /// </summary>
        /// <param name="deckType">デッキタイプ</param>
        public void ChangeTargetDeckType(DeckType newDeckType)
		{
			UpdateTargetDeckType(newDeckType);
		}

        /// <summary>
        /// デッキリストを返す
        /// </summary>
        /// <param name="deckType">Deck type.</param>
		public CardDeckListModel GetDeckListModel(DeckType deckType)
		{
			// Trial lookups bypass the dictionary because the trial list is never stored there.
			// Any other type without a list yields null.
			if (deckType == DeckType.TRIAL_DECK)
			{
				return TrialDeckList;
			}

			if (mDeckDics.ContainsKey(deckType))
			{
				return mDeckDics[deckType];
			}

			return null;
		}

        /// <summary>
        /// 現在選択されているデッキタイプの所持カード情報一覧を返す
        /// </summary>
        /// <returns>The all card list.</returns>
		public List<ImmutableCardModel> GetAllCardList()
		{
			// ToList builds a new list on each call, so a caller can reorder or trim it without
			// changing the box order.
			return CardBox.Cards.ToList();
		}

        /// <summary>
        /// 全デッキの情報を返す
        /// </summary>
        /// <returns>The all deck list.</returns>
		public List<ICardDeck> GetAllDeckList()
		{
			var result = new List<ICardDeck>();
			foreach (var item in mAllDeckList)
			{
				result.Add((ICardDeck)item);
			}

			return result;
		}
        
        /// <summary>
        /// 選択されているデッキタイプのデッキ情報更新を行う
        /// </summary>
        /// <param name="newDeck">デッキ情報</param>
        public void ChangeCardDeck(CardDeckModel newDeck)
		{
			// A null deck is ignored, and busy flags are left as they were.
			if (newDeck == null)
			{
				return;
			}

			// A missing list for the deck's type is skipped, but the flat list and busy flags are
			// still updated.
			var deckList = GetDeckListModel(newDeck.Type);
			if (deckList != null)
			{
				deckList.ChangeCardDeck(newDeck);
			}

			// Decks are matched by both Type and No. A deck not already present is not added.
			var idx = mAllDeckList.FindIndex(item => item.Type == newDeck.Type && item.No == newDeck.No);
			if (idx >= 0)
			{
				mAllDeckList[idx] = newDeck;
			}

			// Every card's busy flag is recomputed from all decks, because the swap can free a
			// card or put one into use.
			foreach (MutableCardModel card in CardBox)
			{
				card.IsBusy = (GetIncludeDeck(card) != null);
			}
		}

        /// <summary>
        /// 指定したカードIDのカードをデッキ保持しているか
        /// </summary>
        /// <returns><c>true</c>, if card was existed, <c>false</c> otherwise.</returns>
        /// <param name="uqId">一意カードID</param>
		public bool ExistCard(string uqId)
		{
			// Looks only in the card box: any index of 0 or more counts as present.
			return mCostOrderCardBox.SearchIndexByUqId(uqId) >= 0;
		}

        /// <summary>
        /// 指定したカードを所持デッキ一覧から削除する
        /// </summary>
        /// <param name="uqId">一意カードID</param>
		public void RemoveCardByUqId(string uqId)
		{
			// Removes the card from the box, then from each list in mDeckDics, then from the
			// helper registration. TrialDeckList is not touched here.
			mCostOrderCardBox.RemoveCardByUqId(uqId);
			mDeckDics.Values.ToList().ForEach(deckList =>
			{
				if (deckList != null)
				{
					deckList.RemoveCardByUqId(uqId);
				}
			});

			UserManager.Instance.RemoveHelperIfExists(uqId);
		}

        /// <summary>
        /// 指定したカード情報のバックアップを行う
        /// </summary>
        /// <param name="after">カード情報</param>
        public void ReplaceCard(MutableCardModel after)
		{
			// IDが変わる可能性があり、ソート順が変わるため削除してから再び挿入する
			mCostOrderCardBox.ReplaceCard(after);
			// The box is re-sorted because the replacement's cost can move it to another position.
			mCostOrderCardBox.SortByCostOrder();
			// Overwrites the snapshot for this UqId with the card's current stats, which later
			// restores fall back to.
			AddBackUp(after);
			UserManager.Instance.UpdateCardIfRequired(after);
			mDeckDics.Values.ToList().ForEach(deckList =>
			{
				if (deckList != null)
				{
					deckList.ReplaceCard(after);
				}
			});
		}


        /// <summary>
        /// 指定したカードがリーダーカードとして利用されているか
        /// </summary>
        /// <returns><c>true</c> if this instance is using leader card the specified card; otherwise, <c>false</c>. </returns>
        /// <param name="card">カード情報</param>
		public bool IsUsingLeaderCard(ImmutableCardModel card)
		{
			if (card == null)
			{
				return false;
			}

			// Leaders come from mAllDeckList, so a trial deck's leader never counts, and cards are
			// matched by UqId only.
			return GetAllLeaderCards().Any(item => card.UqId == item.UqId);
		}

        /// <summary>
        /// プレイヤーカードをリーダーカードとして利用しているデッキ名称を返す (見つからない時は null)
        /// </summary>
        /// <param name="card">プレイヤーカード</param>
        public string GetUsingDeckNameAsLeader(ImmutableCardModel card)
		{
			if (card == null)
			{
				return null;
			}

			// The first deck in mAllDeckList whose leader UqId matches is reported, even if others
			// also match.
			foreach (ICardDeck deck in mAllDeckList)
			{
				if (card.UqId == deck.LeaderCardUqId)
				{
					return deck.GetDeckNameDescrption();
				}
			}

			return null;
		}

        /// <summary>
        /// 選択中デッキの中から指定したプレイヤーカードを含むデッキを返す （見つからない場合は null)
        /// </summary>
        /// <returns>The include deck.</returns>
        /// <param name="card">プレイヤーカード情報</param>
		public ICardDeck GetIncludeDeck(ImmutableCardModel card)
		{
			// Only the first matching deck is returned. Callers such as ChangeCardDeck only test
			// it for null.
			foreach (ICardDeck deck in mAllDeckList)
			{
				var idx = deck.SearchIndexByUqId(card.UqId);
				if (idx >= 0)
				{
					// １枚でも含んでいればそれは使用しているから・・（リーダーカード、デッキカードにかかわらず
					return deck;
				}
			}

			return null;
		}

        /// <summary>
        /// プレイヤーカードが使用されているデッキ名を返す。（使用されていない場合は null )
        /// </summary>
        /// <returns>The using deck name.</returns>
        /// <param name="card">Card.</param>
		public string GetUsingDeckName(ImmutableCardModel card)
		{
			if (card == null)
			{
				return null;
			}

			var deckInfo = GetIncludeDeck(card);
			if (deckInfo != null)
			{
				return deckInfo.GetDeckNameDescrption();
			}

			// カードが使用中になっているもののデッキが見つからない時はデータの不整合があるかもしれないので、警告を残しておく
			if (card.IsBusy)
			{
				Debug.LogError(card.UqId + "\nデッキで使用中にもかかわらずデッキ情報が見つかりませんでした。データに不整合があります");
				// The non-null placeholder lets callers still treat a card marked busy as used.
				return "??";
			}

			return null;
		}

		/// <summary>
		/// 指定したカードを含んだノーマルデッキを作成できるか
		/// </summary>
		/// <param name="excepts">除外するカードリスト</param>
		/// <returns></returns>
		public bool IsCreatableNormalDeck(List<ImmutableCardModel> excepts)
		{
			var result  = false;
			// Parse always sets NORMAL, so this lookup does not miss. A throwaway deck numbered 1
			// is built from its type info, and nothing is saved.
			var info	= mDeckDics[DeckType.NORMAL].Info;
			var deck	= new CardDeckModel(DeckType.NORMAL, 1, info);
			
			// Greedy pass in the box's current order. Each card that is not excluded and that the
			// trial deck accepts is added, and the first one added becomes leader. The loop stops
			// once the deck reports no incomplete reasons. If the 2nd card is rejected and three
			// cards complete a deck, cards 1, 3 and 4 are added and the loop ends after card 4.
			foreach (var item in CardBox)
			{
				var card = (ImmutableCardModel)item;
				if (excepts.Any(expect => expect.UqId == card.UqId))
				{
					// Excluded cards skip the completeness check too, because it can't change
					// without a new card.
					continue;
				}

				var reason = deck.SelectableCard(null, card);
				if (reason == CardDisableReason.OK)
				{
					deck.AddCard(card);

					if (deck.GetLeaderCard() == null)
					{
						deck.ChangeLeaderCard(card.UqId);
					}
				}

				var reasons = deck.GetIncompleteReasons();
				result = reasons.Count == 0;
				if (result)
				{
					break;
				}
			}
			
			// False when the box is empty, when every card is excluded, or when the cards never
			// complete a deck.
			return result;
		}

		/// <summary>
		/// 指定したリストの中にあるカードが所持していないプレイヤーカードの名前を返す。
		/// </summary>
		/// <param name="sourceList"></param>
		/// <returns></returns>
		public List<string> GetNotExistCardNames(List<ImmutableCardModel> sourceList)
		{
			var result = new List<string>();
			// A null source gives an empty list, not null.
			if (sourceList == null)
			{
				return result;
			}

			foreach (ImmutableCardModel deckCard in sourceList)
			{
				int index = mCostOrderCardBox.SearchIndexByUqId(deckCard.UqId);
				if (index < 0)
				{
					// The name is read from the source card itself, because a missing card has no
					// entry in the box.
					result.Add(deckCard.Name_JP);
				}
			}

			return result;
		}
        
		protected void Parse(DeckType targetDeckType, JSONNode node)
		{
			// A missing or invalid card_box is only logged, and parsing carries on.
			if (!AppModel.ValidateJSONValue(node, "card_box"))
			{
                Debug.LogError("Card_box key of json is invalid.");
			}

			StockDeckStatus	= new StockDeckStatusModel(node["stock_deck"]);

            var allCardBox	= new CardBoxModel(node);
            // allCardBox keeps the parsed stats for building deck lists. The copy is the one whose
            // stats are swapped, and it is taken before any type values are applied, so the
            // snapshot holds base values.
            mCostOrderCardBox	= allCardBox.Copy();
			// Must run before UpdateTargetDeckType, since RestoreByBackup looks up every box
			// card's UqId in mBackUpCards.
			SetUpBackup();

			// デッキリストの作成をしておく
			mDeckDics[DeckType.NORMAL]	= CreateDeckList(DeckType.NORMAL, node["deck"], allCardBox);
			if (AppModel.ValidateJSONValue(node, "cup_deck"))
			{
				mDeckDics[DeckType.CUP]	= CreateDeckList(DeckType.CUP, node["cup_deck"], allCardBox);
			}
			if (AppModel.ValidateJSONValue(node, "class_match_deck"))
			{
				mDeckDics[DeckType.CLASS_MATCH] = CreateDeckList(DeckType.CLASS_MATCH, node["class_match_deck"], allCardBox);
			}
			if (AppModel.ValidateJSONValue(node, "trial_deck"))
			{
				// The trial list is built without the owned card box.
				TrialDeckList = CreateDeckList(DeckType.TRIAL_DECK, node["trial_deck"], null);
			}

			// リーダーカードの名前を取得するために保持しておく
			foreach (var list in mDeckDics.Values)
			{
				foreach (ICardDeck deck in list)
				{
					mAllDeckList.Add(deck as CardDeckModel);
				}
			}

			// 表示するデッキを更新する
			UpdateTargetDeckType(targetDeckType);
		}
        
		private CardDeckListModel CreateDeckList(DeckType deckType, JSONNode node, CardBoxModel cardBox)
		{
			return new CardDeckListModel(deckType, node, cardBox);
		}

		private void UpdateTargetDeckType(DeckType newDeckType)
		{
			// Stats are set first and the box sorted second, because a type's special cost changes
			// the order.
			UpdateCardBoxByTypeInfo(newDeckType);
			SortCardBoxByCostOrder();
		}

		private void SortCardBoxByCostOrder()
		{
            mCostOrderCardBox.SortByCostOrder();
		}

        /// <summary>
        /// デッキタイプによるステータス変更
        /// </summary>
        /// <param name="targetDeckType">Target deck type.</param>
		private void UpdateCardBoxByTypeInfo(DeckType targetDeckType)
		{
			// Selecting the current type again does nothing here, so stats are not recomputed. The
			// caller still re-sorts.
			if (TargetDeckType == targetDeckType)
			{
				return;
			}

			var targetDeckList = GetDeckListModel(targetDeckType);
			// An unknown type only logs, and the previous type, list and stats stay in place.
			if (targetDeckList == null)
			{
				Debug.LogError("このデッキ情報はありません: " + targetDeckType);
				return;
			}

			// A card with base cost 5 that one type showed as 3 is set back to 5 before the new
			// type's cost is computed.
			RestoreByBackup();
			TargetDeckType = targetDeckType;
			TargetDeckList = targetDeckList;

			// 通常以外でスキップ
			if (TargetDeckList.IsTrial)
			{
				// A trial selection keeps the restored base stats.
				return;
			}

			// Cost depends on the whole type info, while ATK and HP use only its element
			// correction.
			foreach (MutableCardModel card in mCostOrderCardBox)
			{
				// ここですり替えてしまう
				card.Cost = DeckHelper.GetSpecialCost(TargetDeckList.Info, card);
				card.ATK = DeckHelper.GetSpecialATK(TargetDeckList.Info.ElementCorrection, card);
				card.HP = DeckHelper.GetSpecialHP(TargetDeckList.Info.ElementCorrection, card);
			}
		}

        /// <summary>
        /// カードリストのバックアップをとる
        /// </summary>
		private void SetUpBackup()
		{
			// Cleared first, so cards no longer in the box leave no stale entries.
			mBackUpCards.Clear();

			foreach (MutableCardModel card in mCostOrderCardBox)
			{
				AddBackUp(card);
			}
		}

        /// <summary>
        /// 指定したカードの情報バックアップを行う
        /// </summary>
        /// <param name="card">カード情報</param>
		private void AddBackUp(ImmutableCardModel card)
		{
			var backup = new BackUpCard();
			backup.Cost = card.Cost;
			backup.HP = card.HP;
			backup.ATK = card.ATK;
			// Indexer assignment replaces an existing entry for the same UqId instead of throwing.
			mBackUpCards[card.UqId] = backup;
		}

        /// <summary>
        /// 一旦ステータスをバックアップ情報に戻して考える
        /// </summary>
		private void RestoreByBackup()
		{
			// Every box card needs a snapshot entry. A card that skipped AddBackUp throws
			// KeyNotFoundException here.
			foreach (MutableCardModel card in mCostOrderCardBox)
			{
				card.Cost = mBackUpCards[card.UqId].Cost;
				card.HP = mBackUpCards[card.UqId].HP;
				card.ATK = mBackUpCards[card.UqId].ATK;
			}
		}

        #region Test

        /// <summary>
        /// テスト用：全てのデッキが空か
        /// </summary>
        public bool Test_IsAllDecksEmpty()
		{
			foreach (ICardDeck deck in mAllDeckList)
			{
				if (!deck.IsEmpty())
				{
					return false;
				}
			}

			// Also true when mAllDeckList is empty.
			return true;
		}

        /// <summary>
        /// テスト用：リーダーカードの個数を返す
        /// </summary>
        /// <returns></returns>
		public int Test_LeaderCardCount()
		{
			// Counts decks that have a leader, so one card leading two decks counts twice.
			return GetAllLeaderCards().Count;
		}

        /// <summary>
        /// リーダーカードの一覧を返す
        /// </summary>
        private List<ImmutableCardModel> GetAllLeaderCards()
		{
			var result = new List<ImmutableCardModel>();

			foreach (ICardDeck deck in mAllDeckList)
			{
				// Decks without a leader are skipped, and trial decks are not in the list at all.
				var leaderCard = deck.GetLeaderCard();
				if (leaderCard != null)
				{
					result.Add(leaderCard);
				}
			}
 
			return result;
		}
		
		#endregion

    }
}
