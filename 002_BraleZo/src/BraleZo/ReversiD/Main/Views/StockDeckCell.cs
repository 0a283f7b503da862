/*
 * Renders one row of a saved-deck list. The constructor builds the "StockDeckCell" template and
 * its fixed parts: name plate, deck-type icon, cost, HP and attack numbers, comment, save time and
 * buttons. Update(IStockDeck) fills those parts and rebuilds the leader thumbnail and deck-master
 * icon on each call. Every tap hands the cell itself to the matching callback, and a null callback
 * makes that tap do nothing. Destroy clears the callbacks and then takes down each part.
 */
using UnityEngine;
using System;
using JpApp = BraleZo.ReversiD;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.tweener;

namespace BraleZo.ReversiD.Main.Views
{
	public class StockDeckCell : AbstractCell
	{
		public StockDeckCell (Action<ITableCell> leaderCardCallback,
					Action<ITableCell> nameCallback,
					Action<ITableCell> commentCallback,
					Action<ITableCell> favoriteCallback,
					Action<ITableCell> trashCallback,
					Action<ITableCell> loadCallback,
					Action<ITableCell> selectCallback) : base(selectCallback)
		{
			mLeaderCardCallback = leaderCardCallback;
			mNameCallback = nameCallback;
			mCommentCallback = commentCallback;
			mFavoriteCallback = favoriteCallback;
			mTrashCallback = trashCallback;
			mLoadCallback = loadCallback;
			AddChildren();
		}

		/// <summary>
		/// With this constructor every callback field stays null, so all button handlers do nothing
		/// and UpdateThumbnail locks the thumbnail.
		/// </summary>
		public StockDeckCell() : base()
		{
			AddChildren();
		}

		public override void Destroy()
		{
			// Callbacks are cleared first so that any handler firing during teardown finds null
			// and does nothing.
			mLeaderCardCallback = null;
			mNameCallback = null;
			mCommentCallback = null;
			mFavoriteCallback = null;
			mTrashCallback = null;
			mLoadCallback = null;
			DestroyThumbnail();
			// The master icon lives inside mName_mc, so it must be removed before DestroyDeckName
			// sets mName_mc to null.
			DestroyDeckMasterIcon();
			DestroyDeckName();
			DestroyDeckType();
			DestroyStatuses();
			DestroyComment();
			DestroySaveTime();
			DestroyButtons();
			base.Destroy();
		}

		/// <summary>
		/// This is valid only before Destroy, which sets mLoad_btn to null.
		/// </summary>
		public bool LoadButtonEnabled
		{
			get { return mLoad_btn.Enabled; }
			set { mLoad_btn.Enabled = value; }
		}

		/// <summary>
		/// Update can be called again to reuse the cell: the thumbnail and master icon are rebuilt,
		/// and every other field is overwritten in place.
		/// </summary>
		public void Update(IStockDeck stockDeck)
		{
			UpdateThumbnail(stockDeck.LeaderCard);
			mName_txt.Text = stockDeck.DeckName;
			// The deck type's integer value selects the frame for both the name plate and the type
			// icon, so the enum values must match the frame numbers in those clips.
			mName_mc.gotoAndStop((int) stockDeck.Type);
			UpdateMasterIcon(stockDeck.DeckMaster);
			mDeckTypeIcon_mc.gotoAndStop((int) stockDeck.Type);
			mDeckType_txt.text = DeckHelper.GetDeckTypeShortName(stockDeck.Type);
			mCost_txt.String = stockDeck.GetCostTotal().ToString();
			mHP_txt.String = stockDeck.GetHPTotal().ToString();
			mAtk_txt.String = stockDeck.GetAttackTotal().ToString();
			mComment_txt.Text = stockDeck.Comment;
            // SaveTime is a Unix time; it is formatted in long 24-hour form and prefixed with
            // CELL_SAVETIME_TITLE.
            string date = DateTimeUtils.Format24LongFromUnixTime(stockDeck.SaveTime, true);
            mSaveTime_txt.text = CELL_SAVETIME_TITLE + date;
            // Frame 2 shows the favourite state and frame 1 the normal state.
            mFavorite_mc.gotoAndStop(stockDeck.Favorite ? 2 : 1);
		}

        private void AddChildren()
        {
            var template = LinkageSWF.CreateMovieClip(LinkageSWF.STOCKDECK, "StockDeckCell");
            // Stopping every nested clip keeps frame-selected parts from playing on their own
            // before Update picks their frames.
            template.stopAll();
            AddAsset(template);
            AddDeckName();
            AddDeckType();
            AddStatuses();
            AddComment();
            AddSaveTime();
            AddButtons();
        }

        private void UpdateThumbnail(ICard card)
        {
            DestroyThumbnail();
            // The handler reads mLeaderCardCallback at tap time, so it respects the value Destroy
            // clears.
            mThumb_mc = CardThumbnail.Create((sender) => 
                {
                    if (mLeaderCardCallback != null) {
                        mLeaderCardCallback(this);
                    }
                }, false, false);
            if (mLeaderCardCallback == null) {
                mThumb_mc.Lock(true);
            }
            // The as-cast passes null when the card is not an ImmutableCardModel.
            mThumb_mc.Update(card as ImmutableCardModel, CardSort.LEVEL);
            mAsset_mc.addChild(mThumb_mc);
            // The thumbnail is placed at the template's "thumb_layout" placeholder; the other
            // parts use the same placeholder-position pattern.
            MovieClip thumbPlate_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "thumb_layout");
            mThumb_mc.x = thumbPlate_mc.x;
            mThumb_mc.y = thumbPlate_mc.y;
        }

        /// <summary>
        /// The null check makes this a no-op on the first Update and on a Destroy that happens
        /// before any Update.
        /// </summary>
        private void DestroyThumbnail()
        {
            if (mThumb_mc != null) {
                mThumb_mc.Destroy();
                mAsset_mc.removeChild(mThumb_mc);
                mThumb_mc = null;
            }
        }

        private void AddDeckName()
        {
            MovieClip namePlate_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "name_layout");
            mName_mc = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckNamePlate");
            mName_mc.stop();
            mName_mc.x = namePlate_mc.x;
            mName_mc.y = namePlate_mc.y;
            mAsset_mc.addChild(mName_mc);
            // The whole name plate is the tap target for the name callback.
            mName_btn = new JpApp.UIControls.UIButton(mName_mc,
                sender =>
                {
                    if (mNameCallback != null) {
                        mNameCallback(this);
                    }
                });
            var deckNameTxtFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 44, TextFieldAlign.LEFT, false, 1.2f);
            mName_txt = new DropshadowTextView(deckNameTxtFormat, mName_mc.width, 100, 0, 4);
            // The text sits over the plate in mAsset_mc, so turning off its mouse input lets taps
            // reach the plate's button underneath.
            mName_txt.Label.mouseEnabled = mName_txt.Shadow.mouseEnabled = false;
            // The 100 and 27 offsets start the text to the right of the master icon, which sits at
            // 33,17 inside the plate at size 56 and so ends near x = 89.
            mName_txt.x = 100 + mName_mc.x;
            mName_txt.y = 27 + mName_mc.y;
            mAsset_mc.addChild(mName_txt);
        }

        private void DestroyDeckName()
        {
            if (mName_mc != null) {
                mAsset_mc.removeChild(mName_mc);
                mName_mc = null;
            }
            if (mName_btn != null) {
                mName_btn.Destroy();
            }
            if (mName_txt != null) {
                mName_txt.Destroy();
                mAsset_mc.removeChild(mName_txt);
                mName_txt = null;
            }
        }

        private void UpdateMasterIcon(DeckMaster deckMaster)
        {
            DestroyDeckMasterIcon();
            // The icon is added to mName_mc, so AddDeckName must have run first.
            mDeckMasterIcon_mc = IconFactory.CreateDeckMaster(deckMaster, 56);
            mName_mc.addChild(mDeckMasterIcon_mc);
            mDeckMasterIcon_mc.x = 33;
            mDeckMasterIcon_mc.y = 17;
            // This lets taps on the icon pass through to the name plate button.
            mDeckMasterIcon_mc.mouseEnabled = false;
        }

        private void DestroyDeckMasterIcon()
        {
            if (mDeckMasterIcon_mc != null) {
                mName_mc.removeChild(mDeckMasterIcon_mc);
                mDeckMasterIcon_mc = null;
            }
        }

        private void AddDeckType()
        {
            MovieClip deckType_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "typeicon_layout");
            mDeckTypeIcon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "DeckTypePlateIcons");
            mDeckTypeIcon_mc.stop();
            // The icon is scaled to 68%, and the text position below reads its width after that
            // scaling.
            Scale(mDeckTypeIcon_mc, 0.68f);
            mDeckTypeIcon_mc.x = deckType_mc.x;
            mDeckTypeIcon_mc.y = deckType_mc.y;
            mAsset_mc.addChild(mDeckTypeIcon_mc);
            var deckTypeTxtFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 30, TextFieldAlign.LEFT, false, 1.2f);
            mDeckType_txt = ReversidText.CreateField( deckTypeTxtFormat );
            // The label starts 6 px to the right of the scaled icon and sits 9 px lower than it.
            mDeckType_txt.x = mDeckTypeIcon_mc.x + mDeckTypeIcon_mc.width + 6;
            mDeckType_txt.y = mDeckTypeIcon_mc.y + 9;
            mDeckType_txt.width = 400;
            mAsset_mc.addChild(mDeckType_txt);
        }

        private void DestroyDeckType()
        {
            if (mDeckTypeIcon_mc != null) {
                mAsset_mc.removeChild(mDeckTypeIcon_mc);
                mDeckTypeIcon_mc = null;
            }
            if (mDeckType_txt != null) {
                mAsset_mc.removeChild(mDeckType_txt);
                mDeckType_txt = null;
            }
        }

        private void AddStatuses()
        {
            MovieClip cost_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "cost_layout");
            // Cost, HP and attack each use the same size-44, right-aligned number font, anchored
            // at their own layout placeholder.
            mCost_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Common.Align.RIGHT);
            mCost_txt.Size = 44;
            mCost_txt.x = cost_mc.x;
            mCost_txt.y = cost_mc.y;
            mAsset_mc.addChild(mCost_txt);
            MovieClip hp_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "hp_layout");
            mHP_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Common.Align.RIGHT);
            mHP_txt.Size = 44;
            mHP_txt.x = hp_mc.x;
            mHP_txt.y = hp_mc.y;
            mAsset_mc.addChild(mHP_txt);
            MovieClip atk_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "atk_layout");
            mAtk_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Common.Align.RIGHT);
            mAtk_txt.Size = 44;
            mAtk_txt.x = atk_mc.x;
            mAtk_txt.y = atk_mc.y;
            mAsset_mc.addChild(mAtk_txt);
        }

        private void DestroyStatuses()
        {
            if (mCost_txt != null) {
                mCost_txt.Destroy();
                mAsset_mc.removeChild(mCost_txt);
                mCost_txt = null;
            }
            if (mHP_txt != null) {
                mHP_txt.Destroy();
                mAsset_mc.removeChild(mHP_txt);
                mHP_txt = null;
            }
            if (mAtk_txt != null) {
                mAtk_txt.Destroy();
                mAsset_mc.removeChild(mAtk_txt);
                mAtk_txt = null;
            }
        }

        private void AddComment()
        {        	
        	MovieClip mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "comment_btn");
        	//オーバーレイしてるのであたり判定は外で取る
        	mComment_btn = new JpApp.UIControls.UIButton(mc, 
				(sender) =>
				{			
					if(mCommentCallback != null)
					{
						mCommentCallback(this);
					}
				});
			// The comment text box is 450 by 100 and is offset 20,28 from the comment_btn clip.
			mComment_txt = new CellUserCommentText(450, 100);
			mComment_txt.x = mc.x + 20;
			mComment_txt.y = mc.y + 28;
			mAsset_mc.addChild(mComment_txt);
            // The text ignores taps so they reach the comment_btn clip it overlays.
            mComment_txt.mouseEnabled = false;
        }

        private void DestroyComment()
        {
            if (mComment_btn != null)
            {
                mComment_btn.Destroy();
            }
            
            if (mComment_txt != null)
            {
                mComment_txt.Destroy();
                mAsset_mc.removeChild(mComment_txt);
                mComment_txt = null;
            }
        }
		
        private void AddSaveTime()
        {
			// Only y is fixed at 353; x is left as CreateMessageText sets it.
			mSaveTime_txt = CreateMessageText (ReversidText.COLOR_BROWN_ULTRA_LIGHT);
			mSaveTime_txt.y = 353;
			mAsset_mc.addChild(mSaveTime_txt);
        }
		
		private void DestroySaveTime()
		{
			if (mSaveTime_txt != null) {
				// The save-time field is handed back to TTFCache instead of being destroyed, and
				// it is then detached.
				JpApp.Caches.TTFCache.Cache(mSaveTime_txt);
				mAsset_mc.removeChild(mSaveTime_txt);
				mSaveTime_txt = null;
			}
		}

        private void AddButtons()
        {	
        	// The fav_btn clip is kept in a field because Update switches its frame to show the
        	// favourite state.
        	mFavorite_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "fav_btn");
			mFavorite_btn = new JpApp.UIControls.UIShiftDownButton(mFavorite_mc, 
				(sender) =>
				{			
					if(mFavoriteCallback != null)
					{
						mFavoriteCallback(this);
					} 
				});

			MovieClip trash = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "trash_btn");
			mTrash_btn = new JpApp.UIControls.UIShiftDownButton(trash, 
				(sender) =>
				{	
					if(mTrashCallback != null)
					{
						mTrashCallback(this);
					}							
				});

			MovieClip detail = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "detail_btn");
			mDetail_btn = new JpApp.UIControls.UIShiftDownButton(detail, 
				(sender) =>
				{			
					// The detail button has no stored callback of its own; it goes through the
					// base cell's SelectPositive.
					base.SelectPositive();
				});	

			MovieClip load = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "load_btn");
			mLoad_btn = new JpApp.UIControls.UIShiftDownButton(load, 
				(sender) =>
				{		
					if(mLoadCallback != null)
					{
						mLoadCallback(this);
					}							
				});	
        }

        private void DestroyButtons()
        {
            if (mFavorite_btn != null)
            {
                mFavorite_btn.Destroy();
                mFavorite_btn = null;
                mFavorite_mc = null;
            }

            if (mTrash_btn != null)
            {
                mTrash_btn.Destroy();
                mTrash_btn = null;
            }

            if (mDetail_btn != null)
            {
                mDetail_btn.Destroy();
                mDetail_btn = null;
            }

            if (mLoad_btn != null)
            {
                mLoad_btn.Destroy();
                mLoad_btn = null;
            }
        }

        private static readonly string CELL_SAVETIME_TITLE = "保存日時: ";
        private CardThumbnail mThumb_mc;
        private DropshadowTextView mName_txt;
        private MovieClip mName_mc;
        private JpApp.UIControls.UIButton mName_btn;
        private MovieClip mDeckMasterIcon_mc;
        private MovieClip mDeckTypeIcon_mc;
        private UnityTTFBitmapTextField mDeckType_txt;
        private BitmapFontDisplay mCost_txt;
        private BitmapFontDisplay mHP_txt;
        private BitmapFontDisplay mAtk_txt;
        private CellUserCommentText mComment_txt;
        private JpApp.UIControls.UIButton mComment_btn;
        private UnityTTFBitmapTextField mSaveTime_txt;
        private JpApp.UIControls.UIShiftDownButton mFavorite_btn;
        private MovieClip mFavorite_mc;
        private JpApp.UIControls.UIShiftDownButton mTrash_btn;
        private JpApp.UIControls.UIShiftDownButton mDetail_btn;
        private JpApp.UIControls.UIShiftDownButton mLoad_btn;
        private Action<ITableCell> mLeaderCardCallback;
        private Action<ITableCell> mNameCallback;
        private Action<ITableCell> mCommentCallback;
        private Action<ITableCell> mFavoriteCallback;
        private Action<ITableCell> mTrashCallback;
        private Action<ITableCell> mLoadCallback;
	}
} // BraleZo.ReversiD.Main.Views
