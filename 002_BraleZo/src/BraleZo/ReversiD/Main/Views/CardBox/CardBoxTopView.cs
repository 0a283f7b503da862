/*
 * Builds the card box top menu: a scrollable page of buttons, each of which hands a fixed Content
 * value to the callback passed in, plus helper card thumbnails and a power-up icon. The
 * constructor must run AddChildren, then Layout, then AddScrollView, because AddScrollView
 * measures the already scaled content to center it and size the scroll area. Four buttons carry
 * highlights: their state is read once from MenuHighlightScheduler at construction and then
 * updated from its events until Destroy unregisters the handler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;


namespace BraleZo.ReversiD.Main.Views.CardBox
{	
	public class CardBoxTopView : AppDisplayObjectContainer
	{
		private float mPaddingTop;
		private Rect mContentRect;
		private float mResizedScale;
		private Action<Content> mSelectedCallback;

		private UIButton mDeckButton;
		private UIButton mEvolutionButton;
		private UIButton mEvolutionBoxButton;
		private UIButton mPowerUpButton;
		private UIButton mSaleButton;
		private UIButton mStockDeckButton;
		private UIButton mProsessionCardBoxButton;
		private UIButton mHelperButton;
		private UIButton mStampButton;

		private MovieClip mContent_mc;
		private ScrollView mScrollView_mc;
		private CardThumbnail mGodThumb_mc;
		private CardThumbnail mDemonThumb_mc;
		private CardThumbnail mDragonThumb_mc;

		// Constructor

		public CardBoxTopView(float paddingTop, Rect contentRect, Action<Content> selectedCallback)
		{
			this.mPaddingTop = paddingTop;
			this.mContentRect = contentRect;
			// Scale that fits the content to the given width, e.g. a 768 wide rect gives 0.75.
			this.mResizedScale = contentRect.width / 1024;
			this.mSelectedCallback = selectedCallback;

			// AddChildren must come first because Layout scales mContent_mc, which AddChildren
			// creates.
			AddChildren();
			Layout();

			// Runs after Layout so that the width and height read for centering and ContentSize
			// are taken from the scaled content.
			AddScrollView();
			
			MenuHighlightScheduler.RegisterEvent(OnMenuHighlightEvent);
			// Applies the current highlight flags now, since the event only reports later changes.
			CheckHighlights();
		}

		// Deconstructor

		public override void Destroy()
		{
			// Unregisters first so no highlight event reaches buttons that are being destroyed.
			MenuHighlightScheduler.UnregisterEvent(OnMenuHighlightEvent);

			mDeckButton.Destroy();
			mEvolutionButton.Destroy();
			mEvolutionBoxButton.Destroy();
			mPowerUpButton.Destroy();
			mSaleButton.Destroy();
			mStockDeckButton.Destroy();
			mProsessionCardBoxButton.Destroy();
			mHelperButton.Destroy();
			mStampButton.Destroy();

			// Thumbnails are null when the user has no helper for that tribe, so each one is
			// checked.
			if(mGodThumb_mc != null) mGodThumb_mc.Destroy();
			if(mDemonThumb_mc != null) mDemonThumb_mc.Destroy();
			if(mDragonThumb_mc != null) mDragonThumb_mc.Destroy();

			base.Destroy();
		}
		
		// Protected Method

		protected override void Layout()
		{
			Scale(mContent_mc, mResizedScale);
			base.Layout();
		}

		// Private Method Groups

		/* Configuration */

		private void AddChildren()
		{
			AddAsset(null);
			mContent_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX_TOP, "CardBoxTopView");
			mAsset_mc.addChild(mContent_mc);

			// decks
			var deckFormation_mc = AsMovieClip(mContent_mc, "deck_mc");
			// Each button reports its own Content value through mSelectedCallback when pressed.
			mDeckButton = CreateButton(deckFormation_mc, "deck_btn", Content.DECK_FORMATION);
			mEvolutionButton = CreateButton(deckFormation_mc, "evolution_btn", Content.CARD_BOX_EVOLUTION_TOP);
			mEvolutionBoxButton = CreateButton(deckFormation_mc, "evolutionBox_btn", Content.EVOLUTION_BOX);
			mPowerUpButton = CreateButton(deckFormation_mc, "powerUp_btn", Content.CARD_BOX_POWER_UP_TOP);
			mSaleButton = CreateButton(deckFormation_mc, "sale_btn", Content.CARD_BOX_SALE);
			mStockDeckButton = CreateButton(deckFormation_mc, "deckStorage_btn", Content.STOCK_DECK_LIST);
			mProsessionCardBoxButton = CreateButton(deckFormation_mc, "possessionCard_btn", Content.CARD_BOX_POSSESSION);
			
			var deckPlate_mc = AsMovieClip(deckFormation_mc, "deckPlate_mc");
			StitchedFrameView.AddStitchedFrameViewWithGuide("deckguideframe", deckPlate_mc, ColorUtils.HexToColor(0xAF1919), StitchedFrameView.WidthType.FULL);

			// others
			var other_mc = AsMovieClip(mContent_mc, "other_mc");
			mHelperButton = CreateButton(other_mc, "helper_btn", Content.CARD_BOX_HELPER_LIST);
            // Must follow the creation of mHelperButton, because the thumbnails are added as
            // children of that button's asset.
            AddHelper();
			mStampButton = CreateButton(other_mc, "stamp_btn", Content.STAMP_TOP);
			
			var otherPlate_mc = AsMovieClip(other_mc, "otherPlate_mc");
			StitchedFrameView.AddStitchedFrameViewWithGuide("otherguideframe", otherPlate_mc, ColorUtils.HexToColor(0x14487E), StitchedFrameView.WidthType.FULL);
			
			if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.POWER_UP))
			{
				AddLiliaIconToPowerUpButton();
			}
		}

		private void AddScrollView()
		{
			float width = mContentRect.width;
			float height = mContentRect.height;
			// A paddingTop of 0 means no value was given, so the shared default margin is used
			// instead.
			float viewMarginTop = mPaddingTop != 0 ? mPaddingTop : LayoutUtils.CONTENT_TOP_MARGIN;
			mScrollView_mc = new ScrollView(width, height, viewMarginTop, 0, 0);
			mScrollView_mc.AddItem(mContent_mc);
			// Centers the content horizontally inside the scroll view.
			mContent_mc.x = (width - mContent_mc.width) * 0.5f;
			mScrollView_mc.ContentSize = new Vector2(width, mContent_mc.height);
			mScrollView_mc.ScrollBarHidden = true;
			// Index 0 puts the scroll view at the back of mAsset_mc's display list.
			mAsset_mc.addChildAt(mScrollView_mc, 0);
			mScrollView_mc.x = mContentRect.x;
			mScrollView_mc.y = mContentRect.y;
		}

        /// <summary>
        /// Places one thumbnail per tribe at x 188, 328 and 468, 140 apart.
        /// </summary>
        private void AddHelper()
        {
            mGodThumb_mc = CreateHelperThumbnail(Tribe.GOD, 188);
			mDemonThumb_mc = CreateHelperThumbnail(Tribe.DEMON, 328);
			mDragonThumb_mc = CreateHelperThumbnail(Tribe.DRAGON, 468);
		}

        /// <summary>
        /// Returns null and adds nothing when the user has no helper set for the tribe; otherwise
        /// it adds a 0.62 scale thumbnail at the given x and y 40 on the helper button.
        /// </summary>
        private CardThumbnail CreateHelperThumbnail(Tribe tribe, float x)
        {
            ImmutableCardModel m = UserManager.Instance.User.Helper[tribe];
            if(m!=null)
            {
				var mThumbnail_mc = CardThumbnail.Create(null, false, false);

				mThumbnail_mc.Update(m, CardSort.GETTIME);
				mThumbnail_mc.x = x;
				mThumbnail_mc.y = 40;
				Scale(mThumbnail_mc, 0.62f);

				mHelperButton.Asset.addChild(mThumbnail_mc);
                return mThumbnail_mc;
            }
            return null;
        }

		private void AddLiliaIconToPowerUpButton()
		{
			var icon_mc = new LiliaIcon();
			// Puts the icon 50 units in from the right edge of the power-up button, 5 down from
			// its top.
			icon_mc.x = mPowerUpButton.Asset.width - 50;
			icon_mc.y = 5;
			mPowerUpButton.Asset.addChild(icon_mc);
		}

		private UIButton CreateButton(MovieClip target_mc, string btnName, Content content)
		{
			// content is captured per call, so each button's delegate keeps the value it was
			// created with.
			var button = new UIShiftDownButton(AsMovieClip(target_mc, btnName), delegate(UIButton sender) {
				mSelectedCallback(content);
			});

			return button;
		}

		/// <summary>
		/// Sets or clears the highlight on the four buttons that take one: power-up, sale,
		/// evolution and evolution box.
		/// </summary>
		private void CheckHighlights()
		{
		  UpdateHighlightAt(mPowerUpButton, MenuHighlightScheduler.PowerUpEnabled);
		  UpdateHighlightAt(mSaleButton, MenuHighlightScheduler.SaleEnabled);
		  UpdateHighlightAt(mEvolutionButton, MenuHighlightScheduler.EvolutionEnabled);
		  UpdateHighlightAt(mEvolutionBoxButton, MenuHighlightScheduler.EvoItemEnabled);
		}

		private void UpdateHighlightAt(UIButton btn, bool enabled)
		{
			// Returns without changes when the button is null.
			if (btn == null) return;
			if (enabled)
			{
				btn.GenerateHighlight();
			}
			else
			{
				btn.DestroyHighlight();
			}
		}

		/// <summary>
		/// Changes the button only when the event data holds an entry for the target; targets that
		/// are missing keep their current highlight.
		/// </summary>
		private void UpdateHighlightAt(Dictionary<MenuHighlightTarget, bool> info, MenuHighlightTarget target , UIButton btn)
		{
			if(info.ContainsKey(target))
			{
				UpdateHighlightAt(btn, info[target]);
			}
		}

		/* Event */

		private void OnMenuHighlightEvent(object sender, MenuHighlightEventArgs args)
		{
			// Only the four highlight targets are handled; any other key in UpdatedInfo is ignored
			// here.
			Dictionary<MenuHighlightTarget, bool> info = args.UpdatedInfo;
			UpdateHighlightAt(info, MenuHighlightTarget.POWER_UP, mPowerUpButton);
			UpdateHighlightAt(info, MenuHighlightTarget.SALE, mSaleButton);
			UpdateHighlightAt(info, MenuHighlightTarget.EVOLUTION, mEvolutionButton);
			UpdateHighlightAt(info, MenuHighlightTarget.EVOITEM, mEvolutionBoxButton);
			
		}
	}
}
