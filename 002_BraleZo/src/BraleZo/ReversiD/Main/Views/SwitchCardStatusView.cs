/*
 * Shows a card-swap summary built from the DeckEditCardViewStatus clip. It holds the card being
 * replaced on the left, the candidate replacement on the right, the deck total labels and a
 * complete button. Callers set the original with SetOriginalCard and then pass each candidate with
 * recalculated totals to Update. The candidate thumbnail is rebuilt on every Update and is left
 * out when it is the same card as the original.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using TouchScript.Gestures;
using UnityEngine;
using GestureState = TouchScript.Gestures.Gesture.GestureState;

namespace BraleZo.ReversiD.Main.Views
{
	public class SwitchCardStatusView : AppDisplayObjectContainer
	{
		public const float PSD_DECK_STATUS_HEADER_HEIGHT = 93;
    
		private UIShiftDownButton mCompleteButton;

		private ImmutableCardModel mOriginalCard;
		private ImmutableCardModel mNewCard;

		private CardThumbnailExtend mOriginalThumb_mc;
		private CardThumbnailExtend mNewThumb_mc;

		private DeckEditStatusLabelsView mLabels_mc;

		private MovieClip mTotal_mc;

		public SwitchCardStatusView(Action completeCallback)
		{
			AddChildren(completeCallback);

			Layout();
		}

		public override void Destroy()
		{
			mCompleteButton.Destroy();

			base.Destroy();
		}

		/// <summary>
		/// Passing null removes the original thumbnail. Passing a card creates a thumbnail if none
		/// exists and then refreshes it with that card. mOriginalCard is assigned first because
		/// AddOriginalThumbnail creates nothing while it is null.
		/// </summary>
		public void SetOriginalCard(ImmutableCardModel card)
		{
			mOriginalCard = card;

			if (mOriginalThumb_mc == null)
			{
				AddOriginalThumbnail();
			}

			if (mOriginalCard != null)
			{
				mOriginalThumb_mc.Update(mOriginalCard);
			}
			else
			{
				RemoveOriginalThumbnail();
			}
		}

		public void Update(ImmutableCardModel newCard, int totalHP, int totalCost, int totalAtk, int maxCost)
		{
			mNewCard = newCard;

			// The thumbnail is rebuilt from mNewCard, so mNewCard must be assigned before this
			// call.
			AddNewThumbnail();
			mLabels_mc.Update(totalHP, totalCost, totalAtk, maxCost);
		}

		public void EnableCompleteButton(bool enabled)
		{
			// The state is shown through the default tint: DisabledColor when false, white when
			// true.
			Color color = !enabled ? mCompleteButton.DisabledColor : Color.white;
			mCompleteButton.DefaultColor = color;
			mCompleteButton.Enabled = true;
		}

		public void HideDeckStatus(bool hidden)
		{
			if (mTotal_mc != null) { mTotal_mc.visible = !hidden; }
			if (mLabels_mc != null) { mLabels_mc.visible = !hidden; }
		}

		private void AddChildren(Action completeCallback)
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckEditCardViewStatus"));

			InitCompleteButton(completeCallback);
			AddLabels();
			// At construction mOriginalCard is still null, so this only clears state and creates
			// no thumbnail.
			AddOriginalThumbnail();

			mTotal_mc = AsMovieClip(mAsset_mc, "total_mc");
		}

		private void AddLabels()
		{
			mLabels_mc = new DeckEditStatusLabelsView();
			mAsset_mc.addChild(mLabels_mc);
			mLabels_mc.x = 0;
			mLabels_mc.y = 0;
		}

		private void AddOriginalThumbnail()
		{
			// Any existing thumbnail is destroyed first, so repeated calls never leave two stacked
			// original thumbnails.
			RemoveOriginalThumbnail();

			if (mOriginalCard == null)
			{
				return;
			}

			mOriginalThumb_mc = new CardThumbnailExtend();
			mAsset_mc.addChild(mOriginalThumb_mc);
			mOriginalThumb_mc.x = 43;
			mOriginalThumb_mc.y = 103;
			Scale(mOriginalThumb_mc, 0.73f);
		}

		private void RemoveOriginalThumbnail()
		{
			if (mOriginalThumb_mc != null)
			{
				mOriginalThumb_mc.Destroy();
				mAsset_mc.removeChild(mOriginalThumb_mc);
				mOriginalThumb_mc = null;
			}
		}

		private void AddNewThumbnail()
		{
			if (mNewThumb_mc != null)
			{
				mAsset_mc.removeChild(mNewThumb_mc);
				mNewThumb_mc = null;
			}

			if (mNewCard == null)
			{
				return;
			}

			// Cards are compared by UqId, so swapping in the same card as the original shows no
			// right-hand thumbnail. A different card, or any card when no original is set, is
			// drawn at 472,103 at 73% scale, mirroring the original's slot at 43,103.
			if (mOriginalCard == null || (mOriginalCard != null && mNewCard.UqId != mOriginalCard.UqId))
			{
				mNewThumb_mc = new CardThumbnailExtend();
				mAsset_mc.addChild(mNewThumb_mc);
				mNewThumb_mc.Update(mNewCard);
				mNewThumb_mc.x = 472;
				mNewThumb_mc.y = 103;
				Scale(mNewThumb_mc, 0.73f);
			}
		}

		private void InitCompleteButton(Action callback)
		{
			MovieClip complete_mc = AsMovieClip(mAsset_mc, "complete_btn");
			mCompleteButton = new UIShiftDownButton(complete_mc, delegate (UIButton sender)
			{
				callback();
			});
		}
	}
}
