/*
 * Shows one card deck as a plate with a 4x4 grid of card thumbnails, the deck name, a deck-master
 * icon and the HP, attack and cost totals, and forwards taps to callbacks supplied by the owner.
 * The constructor builds the fixed parts from the "DeckView" SWF asset. Update(deck) must run
 * before anything that reads the deck or the thumbnails. It re-sorts the cards, rebuilds the grid,
 * then refreshes the texts and the trial-deck help button. The sort button cycles the sort order,
 * re-sorts and re-fills the existing thumbnails, and briefly shows an indicator. Subclasses change
 * the layout height and add footers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using pumpkin.display;
using pumpkin.tweener;
using pumpkin.utils;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Views
{
    public class DeckView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Plate size in layout units; children are positioned in this space before ContainInRect
        /// scales the whole view.
        /// </summary>
        public const int PSD_PLATE_WIDTH = 966;
        public const int PSD_PLATE_HEIGHT = 1052;
        /// <summary>
        /// Height ContainInRect fits to; subclasses raise it to cover footers drawn below the
        /// plate.
        /// </summary>
        protected float mPSDDeckHeight = (float)PSD_PLATE_HEIGHT;

        public Action<ICardDeck> TrialHelpButtonCallback;
        protected ICardDeck mDeck;
        /// <summary>
        /// Persists across Update calls, so a rebuilt deck keeps the sort the user last chose.
        /// </summary>
        private CardSort mCurrentCardSort = CardSort.RARITY;
        /// <summary>
        /// Holds the 16 grid slots in display order; slot i shows mDisplayCardList[i].
        /// </summary>
        private List<CardThumbnail> mCardThumbnailList = new List<CardThumbnail>();
        /// <summary>
        /// Deck cards in the current sort order, with the leader card moved to index 0.
        /// </summary>
        private List<ImmutableCardModel> mDisplayCardList;
        private Action<DeckView, ImmutableCardModel, /* bool isLongTouch */bool> mSelectCardCallback = null;
        private Action<DeckView> mSelectDeckCardSortCallback;
        private Action<DeckView> mEmptyDeckCallback;
        protected Action<DeckView> mDeckMenuCallback;
        private UIButton mEmptyDeckButton;
        public IncompleteDeckReasonView incompleteReasonView { get; protected set; }
        protected UIShiftDownButton mChangeDisplayButton;
        protected UIShiftDownButton mDeckMenuButton;
        protected UIShiftDownButton mTrialHelpButton;

        protected MovieClip mPlate_mc;
        protected MovieClip mName_mc;
        private DropshadowTextView mName_txt;
        private AppDisplayObjectContainer mTable_mc;
        private MovieClip mSwitchIndicator_mc;
        private BitmapFontDisplay mHP_txt, mCost_txt, mAtk_txt;
        private MovieClip mTrialDeckHelp_btn;
        private MovieClip mDeckTypeLabel_mc;
        private MovieClip mDeckMasterIcon_mc;

        public DeckView(
            Action<DeckView, ImmutableCardModel, /*  bool isLongTouch */bool> selectCardCallback,
            Action<DeckView> selectDeckCardSortCallback,
            Action<DeckView> emptyDeckCallback = null)
        {
            mSelectCardCallback = selectCardCallback;
            mSelectDeckCardSortCallback = selectDeckCardSortCallback;
            mEmptyDeckCallback = emptyDeckCallback;
            AddChildren();
        }

        /// <summary>
        /// Screen bounds of the first grid slot, which holds the leader after SortDisplayCardList.
        /// It needs the grid built by Update. The character art is hidden while measuring so only
        /// the thumbnail frame counts, then it is shown again.
        /// </summary>
        public UnityEngine.Rect LeaderCardRect
        {
            get
            {
                var card = mCardThumbnailList[0];
                card.HiddenCharacter = true;
                var rect = UniSWFUtils.GetBounds(card, stage);
                card.HiddenCharacter = false;
                return rect;
            }
        }

        /// <summary>
        /// Screen bounds of the 16th (bottom-right) slot, measured the same way as LeaderCardRect;
        /// it also requires the grid to exist.
        /// </summary>
        public UnityEngine.Rect LastCardRect
        {
            get
            {
                var card = mCardThumbnailList[15];
                card.HiddenCharacter = true;
                var rect = UniSWFUtils.GetBounds(card, stage);
                card.HiddenCharacter = false;
                return rect;
            }
        }

        /// <summary>
        /// Spans from the top-left of the leader slot to the bottom-right of the last slot. For
        /// example, a leader at (100,200) and a last slot ending at (900,950) give
        /// Rect(100,200,800,750).
        /// </summary>
        public UnityEngine.Rect DeckRect
        {
            get
            {
                var leaderRect = LeaderCardRect;
                var lastRect = LastCardRect;
                return new Rect(
                    leaderRect.x,
                    leaderRect.y,
                    lastRect.xMax - leaderRect.x,
                    lastRect.yMax - leaderRect.y);
            }
        }

        /// <summary>
        /// Tears down the help button and the grid before clearing the asset's children, and drops
        /// the card callback so no late tap reaches the owner.
        /// </summary>
        public override void Destroy()
        {
            RemoveTrialDeckHelpButton();
            RemoveTableView();
            mAsset_mc.removeAllChildren();
            mSelectCardCallback = null;
            if (mChangeDisplayButton != null)
            {
                mChangeDisplayButton.Destroy();
                mChangeDisplayButton = null;
            }
            if (mDeckMenuButton != null)
            {
                mDeckMenuButton.Destroy();
                mDeckMenuButton = null;
            }
            base.Destroy();
        }

        /// <summary>
        /// The label clip is created once, centred on the plate, and reused after that. Its frame
        /// number is the integer value of the deck type. Old tweens are removed so repeated calls
        /// restart the animation: a 0.1 s fade-in, then a 0.1 s fade-out after a 1.5 s delay.
        /// </summary>
        public void ShowDeckTypeLabel(Common.DeckType deckType)
        {
            if (mDeckTypeLabel_mc == null)
            {
                mDeckTypeLabel_mc = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "SwitchDeckLabels");
                mDeckTypeLabel_mc.mouseEnabled = false;
                mDeckTypeLabel_mc.stop();
                mAsset_mc.addChild(mDeckTypeLabel_mc);
                mDeckTypeLabel_mc.x = (mPlate_mc.width - mDeckTypeLabel_mc.width) * 0.5f;
                mDeckTypeLabel_mc.y = (mPlate_mc.height - mDeckTypeLabel_mc.height) * 0.5f;
            }
            RemoveTweens(mDeckTypeLabel_mc);
            int deckTypeFrameNumber = (int)deckType;
            mDeckTypeLabel_mc.gotoAndStop(deckTypeFrameNumber);
            this.FadeIn(mDeckTypeLabel_mc, 0.1f, 0f, false, "linear").OnComplete(delegate
            {
                this.FadeOut(mDeckTypeLabel_mc, 0.1f, 1.5f, false, "linear");
            });
        }

        /// <summary>
        /// Refreshes only the name text from the current deck, for example after a rename, without
        /// rebuilding the grid.
        /// </summary>
        public void ChangeDeckName()
        {
            mName_txt.Text = mDeck.DeckName;
        }

        /// <summary>
        /// Outside deck-select mode, a deck whose reasons include EMPTY is not flagged. Only select
        /// mode shows the reason view for empty decks. An empty reason list always removes the
        /// view.
        /// </summary>
        public void CheckIncompleteDeck(List<IncompleteDeckReason> incompleteReasons, bool isDeckSelectMode = false)
        {
            bool incomplete = (incompleteReasons.Count > 0)
                && (isDeckSelectMode || !incompleteReasons.Contains(IncompleteDeckReason.EMPTY));
            if (incomplete)
            {
                AddIncompleteView(incompleteReasons, isDeckSelectMode);
            }
            else
            {
                RemoveIncompleteView();
            }
            if (mChangeDisplayButton != null)
            {
                // Sorting is blocked while the reason view is shown.
                mChangeDisplayButton.Enabled = !incomplete;
            }
        }

        /// <summary>
        /// Order matters: the display list must be sorted before the grid is rebuilt and filled.
        /// Each call destroys and recreates all 16 thumbnails.
        /// </summary>
        public virtual void Update(ICardDeck deck)
        {
            mDeck = deck;
            SortDisplayCardList(mCurrentCardSort);
            AddTableView();
            UpdateCardThumbnails();
            UpdateStatusTexts();
            UpdateTrialDeckHelpButton();
        }

        public void LockPlate(bool locked)
        {
            mPlate_mc.mouseEnabled = !locked;
        }

        /// <summary>
        /// Scales to fill the rect's width against a 1024-unit reference, then shrinks further if
        /// the height would overflow, and centres the result. Example: a rect 512 wide and 400 high
        /// gives scale 0.5 and height 526 for a 1052 deck. That exceeds 400, so the scale becomes
        /// about 0.38 and the height exactly 400.
        /// </summary>
        public virtual void ContainInRect(Rect maxRect, float psdOffsetHeight = 0f)
        {
            var psdDeckHeight = mPSDDeckHeight + psdOffsetHeight;
            float scale = maxRect.width / 1024f;
            float width = this.width * scale;
            float height = psdDeckHeight * scale;
            if (height > maxRect.height)
            {
                scale *= maxRect.height / height;
                width = this.width * scale;
                height = psdDeckHeight * scale;
            }
            Scale(this, scale);
            x = (maxRect.width - width) * 0.5f + maxRect.x;
            y = (maxRect.height - height) * 0.5f + maxRect.y;
        }

        protected void AddIncompleteView(List<IncompleteDeckReason> reasons, bool isDeckSelectMode)
        {
            // Any previous reason view is destroyed first, so only one exists at a time.
            RemoveIncompleteView();
            incompleteReasonView = new IncompleteDeckReasonView();
            mAsset_mc.addChild(incompleteReasonView);
            incompleteReasonView.Update(isDeckSelectMode, mDeck, reasons);
            incompleteReasonView.x = 0f;
            incompleteReasonView.y = 180f;
        }

        protected void RemoveIncompleteView()
        {
            if (incompleteReasonView != null)
            {
                incompleteReasonView.Destroy();
                mAsset_mc.removeChild(incompleteReasonView);
                incompleteReasonView = null;
            }
        }

        /// <summary>
        /// Subclasses return true to show the cost total without the "/max" part.
        /// </summary>
        protected virtual bool HideMaxCost
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Called once from the constructor. The plate reference must be set before the name,
        /// status and button helpers run, because they look up children of the plate.
        /// </summary>
        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckView"));

            mSwitchIndicator_mc = mAsset_mc.AsMovieClip("switchIndicator_mc");
            mSwitchIndicator_mc.mouseEnabled = false;
            mSwitchIndicator_mc.stop();
            // The sort indicator stays hidden until the first sort change.
            mSwitchIndicator_mc.visible = false;

            mPlate_mc = mAsset_mc.AsMovieClip("plate_mc");

            AddNameText();

            AddStatus();

            AddRotationDeckSortButton();

            AddDeckMenuButton();
        }

        private void AddNameText()
        {
            mName_mc = mPlate_mc.AsMovieClip("name_mc");
            mName_mc.stop();
            var format = ReversidText.CreateFormat(
                ReversidText.FONT_MINCYO,
                ReversidText.COLOR_BROWN_ULTRA_LIGHT,
                44);
            mName_txt = new DropshadowTextView(format, mName_mc.width, 100f);
            // Both the label and its shadow ignore the mouse, so taps fall through to whatever
            // lies under the name area.
            mName_txt.Label.mouseEnabled = mName_txt.Shadow.mouseEnabled = false;
            mName_txt.x = 100f + mName_mc.x;
            mName_txt.y = 27f + mName_mc.y;
            mPlate_mc.addChild(mName_txt);
        }

        private void AddRotationDeckSortButton()
        {
            var btns = mPlate_mc.AsMovieClip("menuBtns_mc");
            var btn = btns.AsMovieClip("changeDisplay_btn");
            // The sort order changes before the owner's callback runs, so the callback sees the
            // new sort.
            mChangeDisplayButton = new UIShiftDownButton(btn, delegate(UIButton sender)
            {
                RotateDeckCardSort();
                if (mSelectDeckCardSortCallback != null)
                {
                    mSelectDeckCardSortCallback(this);
                }
            });
        }

        private void AddDeckMenuButton()
        {
            var btns = mPlate_mc.AsMovieClip("menuBtns_mc");
            var btn = btns.AsMovieClip("deckMenu_btn");
            mDeckMenuButton = new UIShiftDownButton(btn, delegate(UIButton sender)
            {
                if (mDeckMenuCallback != null)
                {
                    mDeckMenuCallback(this);
                }
            });
            // Starts disabled; DeckViewEdit enables it for editable deck types.
            mDeckMenuButton.Enabled = false;
        }

        private void AddTableView()
        {
            RemoveTableView();
            mTable_mc = new AppDisplayObjectContainer();
            mPlate_mc.addChild(mTable_mc);
            mTable_mc.x = 70f;
            mTable_mc.y = 210f;

            // Builds a fixed 4x4 grid whatever the deck size, 217 units apart horizontally and 200
            // vertically. For example, i = 5 lands in column 1, row 1 at (217,200). Slots start
            // hidden and UpdateCardThumbnails shows the filled ones.
            for (int i = 0; i < 16; i++)
            {
                CardThumbnail c = CardThumbnail.Create(
                    delegate(CardThumbnail sender)
                    {
                        // Empty slots do not report taps.
                        if ((mSelectCardCallback != null) && (sender.Card != null))
                        {
                            mSelectCardCallback(this, sender.Card, sender.IsLongTouch);
                        }
                    }
                );
                int tile_h = i % 4;
                int tile_v = Mathf.FloorToInt(i / 4);

                c.x = tile_h * 217f;
                c.y = tile_v * 200f;
                c.Index = i;
                mTable_mc.addChild(c);
                c.visible = false;
                mCardThumbnailList.Add(c);
            }

            // For an unusable deck, the whole table becomes a button that calls the empty-deck
            // callback. A transparent 840x800 rectangle is added so the table covers the grid
            // area.
            if (!mDeck.Usable() && mEmptyDeckCallback != null)
            {
                mEmptyDeckButton = new UIButton(mTable_mc, delegate
                {
                    mEmptyDeckCallback(this);
                });
                var rect = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "WhiteRectangle");
                rect.width = 840f;
                rect.height = 800f;
                rect.alpha = 0;
                mTable_mc.addChild(rect);
            }
        }

        private void UpdateCardThumbnails()
        {

            // Both skill sorts share one thumbnail presentation, SKILL_AND_COMBO.
            CardSort updateSortClass = mCurrentCardSort == CardSort.SKILL1 || mCurrentCardSort == CardSort.SKILL2 ? CardSort.SKILL_AND_COMBO : mCurrentCardSort;
            int cardNum = mDeck.Count;
            for (int i = 0, n = mCardThumbnailList.Count; i < n; i++)
            {
                // Slots past the deck's card count get null and are hidden.
                ImmutableCardModel c = i >= cardNum ? null : mDisplayCardList[i];
                CardThumbnail thumbView = mCardThumbnailList[i];
                thumbView.visible = c == null ? false : true;
                thumbView.Update(c, updateSortClass);
                thumbView.IsLeaderCard = (c != null && mDeck.LeaderCardUqId == c.UqId);
                // Only non-normal decks pass per-card special info to the thumbnail.
                if (mDeck.Type != DeckType.NORMAL)
                {
                    var specialInfo = mDeck.Info.GetCardSpecialInfo(c);
                    thumbView.UpdateSpecialInfo(specialInfo);
                }
            }
        }

        private void RemoveTableView()
        {
            if (mTable_mc != null)
            {
                mTable_mc.Destroy();
                mPlate_mc.removeChild(mTable_mc);
                mTable_mc = null;
            }
            // Thumbnails are destroyed and the list is emptied so the next AddTableView starts
            // from index 0.
            mCardThumbnailList.ForEach(delegate(CardThumbnail thumb)
            {
                thumb.Destroy();
            });
            mCardThumbnailList.Clear();

            if (mEmptyDeckButton != null)
            {
                mEmptyDeckButton.Destroy();
            }
        }

        private void AddStatus()
        {
            mHP_txt = BitmapFontDisplay.Create(
                LinkageSWF.MAIN_NUMBERS,
                NumberStyle.CREAM100,
                Align.RIGHT);
            mHP_txt.Size = 56f;
            mHP_txt.x = 305f;
            // The hard-coded offsets place the numbers over the plate artwork; attack reuses the
            // HP row's y.
            mHP_txt.y = 109.666672f; // hard-code.
            mAsset_mc.addChild(mHP_txt);

            mAtk_txt = BitmapFontDisplay.Create(
                LinkageSWF.MAIN_NUMBERS,
                NumberStyle.CREAM100,
                Align.RIGHT);
            mAtk_txt.Size = 56f;
            mAtk_txt.x = 598f;
            mAtk_txt.y = mHP_txt.y;
            mAsset_mc.addChild(mAtk_txt);

            mCost_txt = BitmapFontDisplay.Create(
                LinkageSWF.MAIN_NUMBERS,
                NumberStyle.CREAM100,
                Align.RIGHT);
            mCost_txt.Size = 44f;
            mCost_txt.x = 923f;
            mCost_txt.y = 36.666668f; // hard-code.
            mAsset_mc.addChild(mCost_txt);
        }

        private void UpdateStatusTexts()
        {
            // Appending string.Empty turns the integer totals into text.
            mHP_txt.String = mDeck.GetHPTotal() + string.Empty;
            mAtk_txt.String = mDeck.GetAttackTotal() + string.Empty;
            mName_txt.Text = mDeck.DeckName;
            mName_mc.gotoAndStop((int)mDeck.Type);

            UpdateDeckMasterIcon();

            int cost = mDeck.GetCostTotal();
            int maxCost = mDeck.GetMaxCost();
            // A maximum at int.MaxValue means no cap, so the cost is shown against itself. For
            // example, cost 30 shows "30/30", or "30" when HideMaxCost is true.
            if (maxCost >= int.MaxValue)
            {
                maxCost = cost;
            }
            mCost_txt.String = HideMaxCost ? "" + cost : cost + "/" + maxCost;
        }

        /// <summary>
        /// Jumps to the frame for the current sort; RARITY=1, HP=2, ATTACK=3, SKILL1=4, SKILL2=5.
        /// It then fades the indicator in over 0.1 s and, when that completes, fades it out over
        /// 0.6 s after a 1.5 s delay. Earlier tweens are removed so rapid taps restart the
        /// sequence.
        /// </summary>
        private void UpdateIndicator()
        {
            switch (mCurrentCardSort)
            {
                case CardSort.RARITY:
                    mSwitchIndicator_mc.gotoAndStop(1);
                    break;
                case CardSort.ATTACK:
                    mSwitchIndicator_mc.gotoAndStop(3);
                    break;
                case CardSort.HP:
                    mSwitchIndicator_mc.gotoAndStop(2);
                    break;
                case CardSort.SKILL1:
                    mSwitchIndicator_mc.gotoAndStop(4);
                    break;
                case CardSort.SKILL2:
                    mSwitchIndicator_mc.gotoAndStop(5);
                    break;
            }
            mSwitchIndicator_mc.visible = true;
            mSwitchIndicator_mc.alpha = 0;
            Tweener.removeTweens(mSwitchIndicator_mc);
            GenericCollection properties = new GenericCollection();
            properties.Add("alpha", 1);
            properties.Add("transition", "easeOutSine");
            properties.Add("time", 0.1f);
            Tweener.addTween(mSwitchIndicator_mc, properties)
                .OnStartWithTarget(delegate(DisplayObject target)
                {
                    target.visible = true;
                    target.alpha = 0;
                })
                .OnCompleteWithTarget(delegate(DisplayObject target)
                {
                    GenericCollection properties_n = new GenericCollection();
                    properties_n.Add("alpha", 0);
                    properties_n.Add("transition", "easeOutSine");
                    properties_n.Add("time", 0.6f);
                    properties_n.Add("delay", 1.5f);
                    Tweener.addTween(mSwitchIndicator_mc, properties_n);
                });
        }

        private void AddTrialDeckHelpButton()
        {
            // The help button is created once and then only shown or hidden.
            if (mTrialDeckHelp_btn == null)
            {
                mTrialDeckHelp_btn = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "HelpButton");
                mPlate_mc.addChild(mTrialDeckHelp_btn);
                mTrialDeckHelp_btn.x = 560f;
                mTrialDeckHelp_btn.y = 19f;
                mTrialHelpButton = new UIShiftDownButton(mTrialDeckHelp_btn, (sender) =>
                {
                    if (TrialHelpButtonCallback != null)
                    {
                        TrialHelpButtonCallback(mDeck);
                    }
                });
            }
            mTrialDeckHelp_btn.visible = true;
        }

        /// <summary>
        /// Also clears the public callback, so the owner must set it again on a new view.
        /// </summary>
        private void RemoveTrialDeckHelpButton()
        {
            if (mTrialHelpButton != null)
            {
                mTrialHelpButton.Destroy();
                mTrialHelpButton = null;
                TrialHelpButtonCallback = null;
            }
        }

        /// <summary>
        /// Shows the button for trial decks only. For other decks it hides a button that exists, or
        /// does nothing if none was created.
        /// </summary>
        private void UpdateTrialDeckHelpButton()
        {
            if (mDeck.Type == DeckType.TRIAL_DECK)
            {
                AddTrialDeckHelpButton();
            }
            else if (mTrialDeckHelp_btn == null)
            {
                return;
            }
            else
            {
                mTrialDeckHelp_btn.visible = false;
            }
        }

        private void UpdateDeckMasterIcon()
        {
            // The old icon is removed first so repeated Updates do not stack icons in the name
            // clip.
            RemoveDeckMasterIcon();
            var deckMaster = DeckMasterHelper.GetDeckMaster(mDeck);
            mDeckMasterIcon_mc = IconFactory.CreateDeckMaster(deckMaster, 56f);
            mName_mc.addChild(mDeckMasterIcon_mc);
            mDeckMasterIcon_mc.x = 33f;
            mDeckMasterIcon_mc.y = 17f;
            mDeckMasterIcon_mc.mouseEnabled = false;
        }

        private void RemoveDeckMasterIcon()
        {
            if (mDeckMasterIcon_mc != null)
            {
                mName_mc.removeChild(mDeckMasterIcon_mc);
                mDeckMasterIcon_mc = null;
            }
        }

        /// <summary>
        /// Re-fills the existing thumbnails rather than rebuilding the grid, because the deck
        /// itself is unchanged.
        /// </summary>
        private void RotateDeckCardSort()
        {
            CardSort nextSort = CardSortHelper.Rotate(mCurrentCardSort);
            SortDisplayCardList(nextSort);
            UpdateCardThumbnails();
            UpdateIndicator();
        }

        /// <summary>
        /// Public so owners can set the sort directly. It stores the sort for later Updates and
        /// reads the deck, so mDeck must be set. The leader is moved to the front after sorting.
        /// For example, sorted [A, L, B] becomes [L, A, B]. This makes slot 0 and LeaderCardRect
        /// the leader.
        /// </summary>
        public void SortDisplayCardList(CardSort sort)
        {
            mCurrentCardSort = sort;
            var cardList = mDeck.ToList();
            mDisplayCardList = CardSortHelper.Sort(cardList, mCurrentCardSort);
            var deckCardCount = mDisplayCardList.Count;
            for (var i = 0; i < deckCardCount; ++i)
            {
                if (mDeck.LeaderCardUqId == mDisplayCardList[i].UqId)
                {
                    var leaderCard = mDisplayCardList[i];
                    mDisplayCardList.RemoveAt(i);
                    mDisplayCardList.Insert(0, leaderCard);
                    break;
                }
            }
        }
    }
}
