/*
 * Footer for replacing a single card, built from the "DeckEditCardViewStatus" clip of the DECK
 * SWF. It shows the original card on the left, the candidate card on the right when it differs,
 * the deck totals, and a complete button that runs the given callback. SetOriginalCard must be
 * called before Update, because the candidate is compared with the original by UqId.
 * CardThumbnailExtend, defined below, pairs a non-interactive card thumbnail with HP, ATK and cost
 * labels and is used for both cards.
 */
using System;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views.Deck
{
	public class DeckEditCardViewStatus : AppDisplayObjectContainer
	{
		private UIShiftDownButton mCompleteButton;
		private ImmutableCardModel mOriginalCard;
		private ImmutableCardModel mNewCard;
		private CardThumbnailExtend mOriginalThumb_mc;
		private CardThumbnailExtend mNewThumb_mc;
		private DeckEditStatusLabelsView mLabels_mc;

		public DeckEditCardViewStatus(Action completeCallback)
		{
			AddChildren(completeCallback);
			Layout();
		}

		public override void Destroy()
		{
			mCompleteButton.Destroy();
			base.Destroy();
		}

		public void SetOriginalCard(ImmutableCardModel card) {
			mOriginalCard = card;
			// The original thumbnail is created in the constructor, so only its contents change
			// here.
			mOriginalThumb_mc.Update(mOriginalCard);
		}

		public void Update(ImmutableCardModel newCard, int totalHP, int totalCost, int totalAtk, int maxCost) {
			mNewCard = newCard;
			AddNewThumbnail();
			mLabels_mc.Update(totalHP, totalCost, totalAtk, maxCost);
		}

		//------------------------------------------------------------------------------
		private void AddChildren(Action completeCallback)
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckEditCardViewStatus"));

			InitCompleteButton(completeCallback);

			AddLabels();
			AddOriginalThumbnail();
		}

		private void AddLabels()
		{
			mLabels_mc = new DeckEditStatusLabelsView();
			mAsset_mc.addChild(mLabels_mc);
			mLabels_mc.x = 0.0f;
			mLabels_mc.y = 0.0f;
		}

		private void AddOriginalThumbnail()
		{
			mOriginalThumb_mc = new CardThumbnailExtend();
			mAsset_mc.addChild(mOriginalThumb_mc);
			mOriginalThumb_mc.x = 43.0f;
			mOriginalThumb_mc.y = 103.0f;
			Scale(mOriginalThumb_mc, 0.73f);
		}

		private void AddNewThumbnail()
		{	
			// Each Update drops the previous candidate thumbnail and builds a new one, so at most
			// one exists.
			if (mNewThumb_mc != null)
			{
				mAsset_mc.removeChild(mNewThumb_mc);
				mNewThumb_mc = null;
			}
			// No candidate is shown when it is null or has the same UqId as the original card.
			if (mNewCard != null && mNewCard.UqId != mOriginalCard.UqId)
			{
				mNewThumb_mc = new CardThumbnailExtend();
				mAsset_mc.addChild(mNewThumb_mc);
				mNewThumb_mc.Update(mNewCard);
				// Placed to the right of the original at x 43; both share y 103 and scale 0.73.
				mNewThumb_mc.x = 472.0f;
				mNewThumb_mc.y = 103.0f;
				Scale(mNewThumb_mc, 0.73f);
			}
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// 完了ボタンの初期化
		/// </summary>
		private void InitCompleteButton(Action callback) {

			// The button clip is looked up by name inside the asset, so the asset must be added
			// first.
			var btnMC = AsMovieClip(mAsset_mc, "complete_btn");
			mCompleteButton = new UIShiftDownButton(btnMC, new Action<UIButton>((UIButton sender) => 
				{
					callback();
				}));
		}
	}

	internal class CardThumbnailExtend : AppDisplayObjectContainer
	{
		/// <summary>
		/// Created with no select callback and the enabled flag false.
		/// </summary>
		public CardThumbnail Thumb;
		private BitmapText mHP_txt;
		private BitmapText mCost_txt;
		private BitmapText mATK_txt;

		public CardThumbnailExtend()
		{
			AddThumb();
			mHP_txt = AddLabel(28.0f);
			mATK_txt = AddLabel(97.0f);
			// Labels stacked at y 28, 97 and 166 in the order HP, ATK, cost, all at x 310.
			mCost_txt = AddLabel(166.0f);
		}

		public void Update(ImmutableCardModel card) {
			// Always drawn with the GETTIME sort, whatever order the card box uses.
			Thumb.Update(card, CardSort.GETTIME);
			mHP_txt.Text = "" + card.HP;
			mCost_txt.Text = "" + card.Cost;
			mATK_txt.Text = "" + card.ATK;
		}

		private BitmapText AddLabel(float toY)
		{
			var text = new BitmapText(BitmapTextType.BROWN_1, UnityEngine.TextAlignment.Left, TextBaseline.MIDDLE);
			text.FontSize(46, 100);
			text.x = 310.0f;
			text.y = toY;
			addChild(text);
			return text;
		}

		private void AddThumb() {
			Thumb = CardThumbnail.Create(null, false, false);
			addChild(Thumb);
			Thumb.x = 10.0f;
			Thumb.y = 4.0f;
		}
	}
}
