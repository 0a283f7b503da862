/*
 * Footer for editing a whole deck, built from the "DeckEditCardsViewStatus" clip of the DECK SWF.
 * Auto, complete and clear buttons run their callbacks, a CardBoxFooterStatusCardsView lists the
 * picked cards, and DeckEditStatusLabelsView shows total HP, ATK and cost against a maximum. Auto
 * and complete take turns: UpdateButtons shows auto while fewer than 16 cards are listed and
 * complete otherwise, and it runs after construction, ClearAll and Update, but not after AddCard
 * or RemoveCard. DeckEditStatusLabelsView, defined below, writes the totals into right-aligned
 * bitmap labels and shows the cost as a red figure when it passes the maximum.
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
	public class DeckEditCardsViewStatus : AppDisplayObjectContainer
	{
		private UIShiftDownButton mAutoButton;
		private UIShiftDownButton mCompleteButton;
		private UIShiftDownButton mClearButton;
		private DeckEditStatusLabelsView mLabels_mc;
		private CardBoxFooterStatusCardsView mCards_mc;

		public DeckEditCardsViewStatus(Action autoCallback, Action completeCallback, Action clearCallback)
		{
			AddChildren(autoCallback, completeCallback, clearCallback);
			// Needs mCards_mc and both buttons, so it runs after AddChildren.
			UpdateButtons();
			Layout();
		}

		public override void Destroy()
		{
			mCards_mc.Destroy();
			mClearButton.Destroy();
			mCompleteButton.Destroy();
			mAutoButton.Destroy();
			base.Destroy();
		}

		public void ClearAll() {
			mLabels_mc.ClearAll();
			mCards_mc.ClearAll();
			UpdateButtons();
		}

		public void EnableCompleteButton(bool enabled) {
			// When enabled, both the complete and auto buttons get white as their default color;
			// otherwise they get the complete button's disabled color.
			var color = (enabled) ? UnityEngine.Color.white : mCompleteButton.DisabledColor;
			mCompleteButton.DefaultColor = color;
			mAutoButton.DefaultColor = color;
			mCompleteButton.Enabled = true;
			mAutoButton.Enabled = true;
		}	

		public void Update(int totalHP, int totalCost, int totalAtk, int maxCost) {
			mLabels_mc.Update(totalHP, totalCost, totalAtk, maxCost);
			UpdateButtons();
		}

		public void AddCard(ImmutableCardModel card) {
			mCards_mc.AddCard(card);
		}

		public void RemoveCard(ImmutableCardModel card) {
			mCards_mc.RemoveCard(card);
		}

		public int Count {
			get {
				// Counts the cards in the footer list, which DeckEditCardsView compares with its
				// capacity.
				return mCards_mc.Cards.Count;
			}
		}

		public MovieClip AutoButton {
			get {
				// Looked up in the asset each time it is read; InitAutoButton wraps this same
				// clip.
				return AsMovieClip(mAsset_mc, "auto_btn");
			}
		}

		//------------------------------------------------------------------------------
		private void AddChildren(Action autoCallback, Action completeCallback, Action clearCallback)
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckEditCardsViewStatus"));

			InitAutoButton(autoCallback);
			InitCompleteButton(completeCallback);
			InitClearButton(clearCallback);

			// Cards and labels are added after the buttons, so they are drawn above them within
			// the asset.
			AddCardsView();
			AddLabels();
		}
			
		private void AddLabels()
		{
			mLabels_mc = new DeckEditStatusLabelsView();
			mAsset_mc.addChild(mLabels_mc);
			mLabels_mc.x = 0.0f;
			mLabels_mc.y = 0.0f;
		}

		private void AddCardsView() {
			mCards_mc = new CardBoxFooterStatusCardsView();
			mAsset_mc.addChild(mCards_mc);

			mCards_mc.x = 195.0f;
			mCards_mc.y = 88.0f;
		}

		private void InitAutoButton(Action callback) {

			mAutoButton = new UIShiftDownButton(AutoButton, new Action<UIButton>((UIButton sender) =>
				{
					callback();
				}));
		}

		/// <summary>
		/// 完了ボタンの初期化
		/// </summary>
		private void InitCompleteButton(Action callback) {

			var btnMC = AsMovieClip(mAsset_mc, "complete_btn");
			mCompleteButton = new UIShiftDownButton(btnMC, new Action<UIButton>((UIButton sender) => 
				{
					callback();
				}));
		}

		/// <summary>
		/// クリアボタンの初期化
		/// </summary>
		private void InitClearButton(Action callback) {

			var btnMC = AsMovieClip(mAsset_mc, "clear_btn");
			mClearButton = new UIShiftDownButton(btnMC, new Action<UIButton>((UIButton sender) =>
				{
					callback();
				}));
		}

		/// <summary>
		/// Updates the buttons. 
		/// </summary>
		private void UpdateButtons() {
			// With 15 cards auto shows and complete hides; at 16 or more it is the reverse, so
			// exactly one of the two is visible.
			mAutoButton.Asset.visible = mCards_mc.Cards.Count < 16;
			mCompleteButton.Asset.visible = !mAutoButton.Asset.visible;
		}
	}

	public class DeckEditStatusLabelsView : AppDisplayObjectContainer
	{
		private int mMaxCost;
		private BitmapText mTotalHP_txt;
		private BitmapText mTotalCost_txt;
		private BitmapText mOverCost_txt;
		private BitmapText mTotalAtk_txt;

		public DeckEditStatusLabelsView()
		{
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public void ClearAll() {
			// Zeroes the totals but keeps the last maximum cost.
			Update(0, 0, 0, mMaxCost);
		}

		public void Update(int totalHP, int totalCost, int totalAtk, int maxCost) {
			mMaxCost = maxCost;

			mTotalHP_txt.Text = "" + totalHP;
			mTotalAtk_txt.Text = "" + totalAtk;

			// Over the maximum, the brown label shows only "/max" and the red label shows the
			// total just left of it: total 45 with maximum 40 reads "45" in red before "/40". At
			// total 30 the brown label alone reads "30/40".
			mOverCost_txt.visible = totalCost > mMaxCost;
			if (mOverCost_txt.visible)
			{
				mTotalCost_txt.Text = string.Concat("/", mMaxCost);
				mOverCost_txt.Text = "" + totalCost;
				// Both labels are right aligned at the same x, so the red one is moved left by the
				// brown label's width plus 5.
				mOverCost_txt.x = mTotalCost_txt.x - mTotalCost_txt.width - 5.0f;
			}
			else
			{
				mTotalCost_txt.Text = totalCost + "/" + mMaxCost;
			}
		}

		//------------------------------------------------------------------------------
		private void AddChildren() {

			AddAsset();

			mTotalHP_txt = AddLabel(338.0f, BitmapTextType.BROWN_1);
			mTotalAtk_txt = AddLabel(661.0f, BitmapTextType.BROWN_1);
			mTotalCost_txt = AddLabel(983.0f, BitmapTextType.BROWN_1);
			// Shares x 983 with the total cost label; Update moves it whenever it is shown.
			mOverCost_txt = AddLabel(983.0f, BitmapTextType.RED);
		}

		private BitmapText AddLabel(float toX, BitmapTextType type = BitmapTextType.BROWN_1)
		{
			var text = new BitmapText(type, UnityEngine.TextAlignment.Right, TextBaseline.TOP);
			text.FontSize(44, 100);
			text.x = toX;
			// All four labels sit at y 25 in the asset, right aligned at their x.
			text.y = 25.0f;
			mAsset_mc.addChild(text);
			return text;
		}
	}
}
