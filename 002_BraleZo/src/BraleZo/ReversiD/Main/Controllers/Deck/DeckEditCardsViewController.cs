/*
 * Lets the user choose all the cards of one deck at once from the card box, editing a mutable copy
 * of that deck and writing it back only after the server accepts it. The constructor copies the
 * deck at the 1-based deckNo, and Appear fills the edit strip from that copy. Every tap, and every
 * auto-filled card, goes through Check or Uncheck. These update the copy, then the strip, then the
 * visible thumbnails, then the status view. The view's auto, complete and clear buttons call
 * AutoCompleteDeck, CompleteDeck and ClearDeck, and a successful save pushes the copy into the
 * shared deck list and validator before popping back.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Controllers.CardBox;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Main.Views.Deck;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers.Deck
{
	/// <summary>
	/// デッキカード編集ビューコントローラクラスです.
	/// </summary>
	public class DeckEditCardsViewController : CardBoxViewController
	{
		private bool mNewDeck;

		/// <summary>
		/// Working copy edited on this screen; the shared deck list only receives it in the
		/// SetDeckAPI success callback, so leaving without completing keeps the original deck
		/// unchanged.
		/// </summary>
		private MutableCardDeckModel mTmpEditingDeck;

		private DeckEditCardsView mEditView_mc;

		private DeckValidator mDeckValidator;

		public DeckEditCardsViewController ( AppDisplayObjectContainer container, MutableCardDeckListModel deckList, DeckValidator deckValidator, int deckNo ) : base ( container, deckList )
		{
			this.Content = Content.DECK_EDIT;
			this.Title   = "まとめて変更";

			// deckNo is 1-based, so deck 1 is list index 0.
			mTmpEditingDeck = this.mDeckList [ deckNo - 1 ].MutableCopy ();

			this.mNewDeck = this.mTmpEditingDeck.IsEmpty ();

			if ( this.mNewDeck )
			{
				this.mTmpEditingDeck.ClearAll ();
			}

			this.mDeckValidator = deckValidator;
		}

		public override void Appear ( bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null )
		{
			// Special-info syncing is started only for non-normal deck lists, but Disappear and
			// Destroy stop it unconditionally.
			if ( !mDeckList.IsNormal )
			{
				CardThumbnailSpecialInfo.StartSyncEngine ();
			}

			base.Appear ( animated, destinationContent, navigationOptions );

			// Cards already in the copy are put into the edit strip so the screen opens showing
			// the deck's current contents.
			foreach ( ImmutableCardModel card in this.mTmpEditingDeck.CardBox )
			{
				this.mEditView_mc.AddCard ( card );
			}

			UpdateDeckStatus ();

			CheckTutorial ();
		}

		public override void Disappear ( bool animated )
		{
			base.Disappear ( animated );

			CardThumbnailSpecialInfo.StopSyncEngine ();
		}

		public override void Destroy ()
		{
			base.Destroy ();

			CardThumbnailSpecialInfo.StopSyncEngine ();
		}

		/// <summary>
		/// A long press opens the card detail modal; a short tap toggles the card in or out of the
		/// working copy.
		/// </summary>
		protected override void DelegateSelectCard ( CardBoxView sender, int index, CardThumbnail thumb )
		{
			ImmutableCardModel card = thumb.Card;

			if ( thumb.IsLongTouch )
			{
				CardSpecialInfo specialInfo = this.mDeckList.GetCardSpecialInfo ( card );

				// 画面遷移開始直後 mCardBoxView_mc はすでに破棄されているのでモーダルビュー終了後にカードのサムネイルを更新する。
				PresentModalCardDetailView ( card as MutableCardModel, specialInfo, true, mDeckValidator, () => {
					this.mCardBoxView_mc
						.ReloadVisibleThumbnailAtIndex ( index );
				} );
			}
			else
			{
				// Removing a card needs no validation, so checked cards are unchecked directly.
				if ( thumb.Checked )
				{
					Uncheck ( thumb.Card );

					CheckTutorial ();

					return;
				}

				ConfirmThenCheck ( thumb );
			}
		}

		protected override void DelegateAppearCards ( CardBoxView sender, int index, CardThumbnail thumb )
		{
			UpdateThumbnail ( thumb );
		}

		/// <summary>
		/// Adding goes through the thumbnail's DisableReason, so a card the copy rejects produces
		/// an explanatory alert instead of being added.
		/// </summary>
		private void ConfirmThenCheck ( CardThumbnail thumb )
		{
			if ( thumb.DisableReason != CardDisableReason.USABLE )
			{
				ShowDisableReasonAlert ( thumb.DisableReason, thumb.Card );

				return;
			}

			Check ( thumb.Card );
		}

		private void Check ( ImmutableCardModel card )
		{
			mTmpEditingDeck.AddCard ( card );

			// The first card added to a deck without a leader becomes the leader.
			if ( mTmpEditingDeck.LeaderCardUqId == null )
			{
				mTmpEditingDeck.ChangeLeaderCard ( card.UqId );
			}

			mEditView_mc.AddCard ( card );

			// One addition can change other cards' DisableReason (full deck, same-card limit,
			// cost), so all visible thumbnails are re-evaluated.
			UpdateVisibleThumbnails ();

			UpdateDeckStatus ();
		}

		private void Uncheck ( ImmutableCardModel card )
		{
			mTmpEditingDeck.RemoveCardByUqId ( card.UqId );

			// When the leader is removed, leadership passes to the card now at index 0, or to null
			// if the deck is empty; e.g. [A(leader), B, C] minus A makes B the leader.
			if ( mTmpEditingDeck.LeaderCardUqId == card.UqId )
			{
				if ( mTmpEditingDeck.CardBox.Count > 0 )
				{
					mTmpEditingDeck.ChangeLeaderCard ( mTmpEditingDeck [ 0 ].UqId );
				}
				else
				{
					mTmpEditingDeck.ChangeLeaderCard ( null );
				}
			}

			mEditView_mc.RemoveCard ( card );

			UpdateVisibleThumbnails ();

			UpdateDeckStatus ();
		}

		protected override CardBoxView CreateCardBoxView ()
		{
			float topAreaHeight = mDeckList.IsNormal ? LayoutUtils.TAB_BAR_H : 0f;

			// The deck size 16 is passed to the view along with the auto, complete and clear
			// handlers.
			mEditView_mc = new DeckEditCardsView ( topAreaHeight, mDeckList.DeckCount, 16, AutoCompleteDeck, CompleteDeck, ClearDeck );

			return mEditView_mc;
		}

		private void AutoCompleteDeck ()
		{
			// Auto-filling is refused when the deck already exceeds its maximum cost.
			if ( IsCostOverDeck () )
			{
				ShowCostOverAlert ();

				return;
			}

			List<ImmutableCardModel> autoCards = AutoDeckHelper.Rest ( mDeckList.TypeInfo.MaxCost, mTmpEditingDeck, mDeckList.CardBox );

			// Candidates are added in order, and the loop stops at the first one the copy rejects,
			// so later candidates are skipped; each Check updates the copy, so every validation
			// sees the cards added before it.
			foreach ( ImmutableCardModel card in autoCards )
			{
				if ( ValidateSelectable ( card ) != CardDisableReason.USABLE )
				{
					break;
				}

				Check ( card );
			}

			if ( !mTmpEditingDeck.Usable () )
			{
				// ※このケースは起こりえないはず。ログ収集用。
				AlertsFactory.CreateAutoDeckFailure ( CameraHelper.AlertLayer, null );
			}
		}

		private void CompleteDeck ()
		{
			// Saving requires no cost overrun and exactly 16 cards; with 15 cards the short-card
			// alert is shown and nothing is sent.
			if ( IsCostOverDeck () )
			{
				ShowCostOverAlert ();

				return;
			}

			if ( mTmpEditingDeck.CardBox.Count != 16 )
			{
				AlertsFactory.CreateCantEditDeckReasonShortCard ( CameraHelper.AlertLayer, 16, null );

				return;
			}

			RegisterEditDeck ();
		}

		private void ClearDeck ()
		{
			this.mTmpEditingDeck.ClearAll ();

			this.mEditView_mc.ClearAll ();

			UpdateVisibleThumbnails ();

			UpdateDeckStatus ();

			CheckTutorial ();
		}

		/// <summary>
		/// The scene is locked before Send, and both callbacks unlock it. On success the list and
		/// the validator (which can be null) receive the working copy before the screen pops.
		/// </summary>
		private void RegisterEditDeck ()
		{
			SetDeckAPI api = new SetDeckAPI ( UserManager.Instance.Session );
			api.RegisterCallback ( ( sender, deck ) => 
			{
				MainScene.Instance.Unlock ();

				// 内部データの更新
				mDeckList.ChangeCardDeck ( this.mTmpEditingDeck );

				if ( mDeckValidator != null )
				{
					mDeckValidator.ChangeCardDeck ( this.mTmpEditingDeck );
				}

				NavigationController.PopViewController ();
			}, ( sender, apiError ) => 
			{
				MainScene.Instance.Unlock ();

				AlertsFactory.CreateAPIError ( CameraHelper.AlertLayer, apiError, ( alert, index ) => 
				{
					// 利用不可エラーのときだけ、もう一度「類似デッキ編成」を押すと
					// 「エラー」ではなく「類似デッキ編成済」アラートが表示されてしまうので、
					// 自デッキ編集中ページのときだけ「類似デッキ編成」を押した時点で
					// もとのデッキ編成ページに戻るようにしておく。
					if ( APIStatusHelper.IsSetDeckCancelableError ( apiError.Status ) )
					{
						NavigationController.PopViewController ();
					}
				}, "閉じる" );
			} );

			MainScene.Instance.Lock ();
			api.Send ( mTmpEditingDeck );
		}

		private void UpdateVisibleThumbnails ()
		{
			// Only the thumbnails currently on screen are refreshed; others get their state from
			// DelegateAppearCards when they scroll into view.
			CardThumbnail [] thumbs = this.mEditView_mc.GetVisibleThumbnails ();

			int length = thumbs.Length;
			for ( int i = 0; i < length; i++ )
			{
				UpdateThumbnail ( thumbs [ i ] );
			}
		}

		private void UpdateThumbnail ( CardThumbnail thumb )
		{
			// All three flags are derived from the working copy, not from the shared deck list.
			thumb.DisableReason = ValidateSelectable ( thumb.Card );
			thumb.Checked		= mTmpEditingDeck.Contains ( thumb.Card.UqId );
			thumb.IsLeaderCard	= mTmpEditingDeck.LeaderCardUqId == thumb.Card.UqId;

			if ( !mDeckList.IsNormal )
			{
				thumb.UpdateSpecialInfo ( this.mDeckList.GetCardSpecialInfo ( thumb.Card ) );
			}
		}

		private void UpdateDeckStatus ()
		{
			mEditView_mc.statusView.Update ( mTmpEditingDeck.GetHPTotal (), mTmpEditingDeck.GetCostTotal (), mTmpEditingDeck.GetAttackTotal (), mTmpEditingDeck.TypeInfo.MaxCost );

			// Only a cost overrun disables the complete button; the card count is checked when the
			// button is pressed.
			bool enable = !IsCostOverDeck();
			mEditView_mc.statusView.EnableCompleteButton ( enable );
		}

		private bool IsCostOverDeck ()
		{
			List<IncompleteDeckReason> reasons = mTmpEditingDeck.GetIncompleteReasons ();

			return reasons.Contains ( IncompleteDeckReason.COST_OVER );
		}

		private CardDisableReason ValidateSelectable ( ImmutableCardModel card )
		{
			return mTmpEditingDeck.SelectableCard ( card );
		}

		private void ShowDisableReasonAlert ( CardDisableReason reason, ImmutableCardModel card )
		{
			DisplayObjectContainer container = CameraHelper.AlertLayer;

			// USABLE never reaches here because ConfirmThenCheck filters it out; any reason
			// without a matching alert is logged as an error.
			switch ( reason )
			{
			case CardDisableReason.MAX_SELECTED:
				AlertsFactory.CreateCantEditDeckReasonFull ( container, 16, null );
				break;
			case CardDisableReason.SAME_CARD_LIMIT:
				AlertsFactory.CreateCantEditDeckReasonSameCardLimit ( container, card.DeckLimitCount, null );
				break;
			case CardDisableReason.MAX_COST:
				AlertsFactory.CreateCantEditDeckReasonMaxCostMax ( container, null );
				break;
			default:
				// ここに来たら実装のバグ
				Debug.LogError ( "Invalid disable reason.Check your logic." );
				break;
			}
		}

		/// <summary>
		/// チュートリアル表示チェック
		/// </summary>
		private void CheckTutorial ()
		{
			// The auto-fill tutorial is considered only for normal deck lists whose working copy
			// is not yet usable, and only while TutorialHelper.RequiredAutoDeck is set.
			if (mDeckList.Type != DeckType.NORMAL || mTmpEditingDeck.Usable ())
				return;

			// 自動で入れるボタンをハイライト表示する.
			if (TutorialHelper.RequiredAutoDeck)
			{
				Rect rect = mEditView_mc.AutoButtonRect;

				TutorialDeckAutoController.Create ( CameraHelper.ModalLayer, rect, null );
			}
		}

		private void ShowCostOverAlert ()
		{
			AlertsFactory.CreateIncompleteDeckReasonCostOver ( CameraHelper.AlertLayer, null );
		}
	}
}
