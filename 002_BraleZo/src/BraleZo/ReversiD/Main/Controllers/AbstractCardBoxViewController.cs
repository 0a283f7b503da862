/*
 * Shows the user's cards as a scrollable, sortable and filterable table of thumbnails, optionally
 * topped by a two-tab strip that switches between card-box states (NORMAL and REINFORCE unless a
 * subclass changes the list). Each state type gets an ICardBoxState, cached in mCardBoxStates,
 * that keeps its own sort info, checked filters and scroll position, so returning to a tab
 * restores them. Card data comes from a DeckValidator, passed to the constructor or fetched by
 * RetrieveDeckList. FilterCardBox derives mFilteredCardList from it, and CardBoxView pulls that
 * list back through the Delegate* callbacks. AddCardBoxView needs a validator already in place,
 * because showing a state filters the validator's full card list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Controllers.CardBox;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers
{
    public abstract class AbstractCardBoxViewController : AppViewController
    {
        /// <summary>
        /// Starts at the enum's default value. AddCardBoxView passes it to SetCardBoxState, which
        /// swaps UNKNOWN for the first displayable type.
        /// </summary>
        public CardBoxStateType CurrentCardBoxStateType { get; private set; }

        /// <summary>
        /// States are created lazily by SetCardBoxState and never evicted, so sort, filter and
        /// scroll settings survive tab switches for the life of the controller.
        /// </summary>
        protected Dictionary<CardBoxStateType, ICardBoxState> mCardBoxStates = new Dictionary<CardBoxStateType, ICardBoxState>();

        protected ICardBoxState CurrentCardBoxState { get; private set; }

        protected DeckValidator mDeckValidator;

        /// <summary>
        /// Null until a validator has been supplied or fetched.
        /// </summary>
        public CardDeckListModel TargetDeckList
        {
            get
            {
                if (mDeckValidator == null)
                {
                    return null;
                }
                return mDeckValidator.TargetDeckList;
            }
        }

        /// <summary>
        /// Before a validator exists, this falls back to the type given to the constructor.
        /// </summary>
        public DeckType TargetDeckType
        {
            get
            {
                if (mDeckValidator == null)
                {
                    return mTargetDeckType;
                }
                return mDeckValidator.TargetDeckType;
            }
        }

        protected CardBoxView mCardBoxView_mc;
        private DeckType mTargetDeckType;
        /// <summary>
        /// The list the table currently shows. It is null until the first FilterCardBox, is
        /// replaced by SortCardBox and is edited in place by RemoveCard.
        /// </summary>
        private List<ImmutableCardModel> mFilteredCardList;

        // Tab

        private TabView mTab_mc;

        // Sort FilterInfo

        private CardSortMenuViewController mSortViewController;

        private MultiFilterViewController mFilterViewController;

        /// <summary>
        /// The user-data handler is attached here and detached in both Disappear and Destroy;
        /// removing a handler that is not attached has no effect in C#.
        /// </summary>
        public AbstractCardBoxViewController(DisplayObjectContainer container, DeckType targetDecKType, DeckValidator deckValidator = null)
            : base(container)
        {
            mDeckValidator = deckValidator;

            mTargetDeckType = targetDecKType;

            UserManager.Instance.UpdateUserDataEvent += OnUserDataUpdated;
        }

        /// <summary>
        /// Re-applies the target deck type so the validator matches this controller each time it
        /// appears.
        /// </summary>
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            CardThumbnailAnimationSync.Start();

            if (mDeckValidator != null)
            {
                mDeckValidator.ChangeTargetDeckType(mTargetDeckType);
            }
        }

        /// <summary>
        /// Tears down the table, the tab strip and any open sort or filter menu before the base
        /// teardown.
        /// </summary>
        public override void Disappear(bool animated)
        {
            UserManager.Instance.UpdateUserDataEvent -= OnUserDataUpdated;

            RemoveCardBoxView();

            RemoveTabView();

            CardThumbnailAnimationSync.Stop();

            DestroySortViewController();
            DestroyFilterViewController();

            base.Disappear(animated);
        }

        public override void Destroy()
        {
            UserManager.Instance.UpdateUserDataEvent -= OnUserDataUpdated;

            RemoveCardBoxView();

            RemoveTabView();

            CardThumbnailAnimationSync.Stop();

            DestroySortViewController();
            DestroyFilterViewController();

            base.Destroy();
        }

        /// <summary>
        /// The shadow is hidden whenever the tab strip or the card-box header is shown;
        /// ContentNavigationBarShadowRequired returns the same value.
        /// </summary>
        public override bool PreferredNavigationBarShadowHidden()
        {
            return CardBoxTabViewRequired() || CardBoxHeaderRequired();
        }

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            return NavigationBarStyleUtils.GetStyle(mTargetDeckType);
        }

        public override string PreferredNavigationBarSubTitle()
        {
            return NavigationBarStyleUtils.GetSubTitle(mTargetDeckType);
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarStyleUtils.GetTitleIcon(mTargetDeckType);
        }

        protected override bool ContentNavigationBarShadowRequired()
        {
            return PreferredNavigationBarShadowHidden();
        }

        protected virtual bool CanEvolutionFlagRequired()
        {
            return false;
        }

        #region Create Card Related

        /// <summary>
        /// Hook for subclasses when CardBoxView shows a thumbnail; the default does nothing.
        /// </summary>
        protected virtual void DelegateAppearCard(int index, CardThumbnail thumb)
        {
        }

        /// <summary>
        /// The default thumbnail forwards taps to the subclass's OnSelectCard.
        /// </summary>
        protected virtual CardThumbnail DelegateCreateCard(int index)
        {
            return CardThumbnail.Create(delegate(CardThumbnail sender)
            {
                OnSelectCard(sender);
            }, true);
        }

        /// <summary>
        /// Hands CardBoxView the live filtered list rather than a copy, so in-place removals by
        /// RemoveCard are seen on its next reload.
        /// </summary>
        protected List<ImmutableCardModel> DelegateCardList()
        {
            return mFilteredCardList;
        }

        /// <summary>
        /// Order matters: tab index i selects entry i here, and SetCardBoxState maps the current
        /// type back to a tab index with IndexOf.
        /// </summary>
        protected virtual List<CardBoxStateType> GetDisplayableCardBoxStateTypeList()
        {
            List<CardBoxStateType> list = new List<CardBoxStateType>();
            list.Add(CardBoxStateType.NORMAL);
            list.Add(CardBoxStateType.REINFORCE);
            return list;
        }

        /// <summary>
        /// Falls back to UNKNOWN, with an error log, when the list is null or empty.
        /// </summary>
        protected virtual CardBoxStateType GetFirstCardBoxStateType()
        {
            List<CardBoxStateType> displayableCardBoxStateTypeList = GetDisplayableCardBoxStateTypeList();
            if (displayableCardBoxStateTypeList == null || displayableCardBoxStateTypeList.Count == 0)
            {
                Debug.LogError("Invalid Types. CardBoxStateType.UNKNOWN");
                return CardBoxStateType.UNKNOWN;
            }

            return displayableCardBoxStateTypeList[0];
        }

        /// <summary>
        /// Subclasses that add state types must override this; any other type is logged and yields
        /// null.
        /// </summary>
        protected virtual ICardBoxState CreateCardBoxState(CardBoxStateType newCardBoxState)
        {
            switch (newCardBoxState)
            {
                case CardBoxStateType.NORMAL:
                {
                    return new CardBoxNormalState();
                }
                case CardBoxStateType.REINFORCE:
                {
                    return new CardBoxReinforceState();
                }
                default:
                {
                    Debug.LogError("subcrass override.Invalid CardBoxStateType is " + newCardBoxState);
                    return null;
                }
            }
        }

        /// <summary>
        /// Filter options are built from the validator, the current state's checked indices and the
        /// state type. Other types return null, and FilterCardBox then treats the box as having no
        /// checked filter.
        /// </summary>
        protected virtual CardFilterInfoList CreateCurrentFilterInfoList()
        {
            switch (CurrentCardBoxStateType)
            {
                case CardBoxStateType.NORMAL:
                case CardBoxStateType.REINFORCE:
                {
                    return CardFilterFactory.CreateCardBox(mDeckValidator, CurrentCardBoxState.CheckedFilterIndexList, CurrentCardBoxStateType);
                }
                default:
                {
                    Debug.LogError("Invalid CurrentCardBoxStateType." + CurrentCardBoxStateType);
                    return null;
                }
            }
        }

        protected abstract void OnSelectCard(CardThumbnail thumb);

        #endregion

        #region Sort FilterInfo Related

        /// <summary>
        /// Valid only after SetCardBoxState has assigned CurrentCardBoxState.
        /// </summary>
        protected ICardSortInfo GetCurrentCardSortInfo()
        {
            return CurrentCardBoxState.CardSortInfo;
        }

        protected CardSort GetCurrentCardSort()
        {
            return GetCurrentCardSortInfo().CardSort;
        }

        /// <summary>
        /// Called once per state type, when SetCardBoxState first creates that state;
        /// RestoreCardSort is called on the result before it is attached.
        /// </summary>
        protected abstract CardSortInfo CreateCurrentCardSortInfo();

        #endregion

        #region Common Layout

        protected virtual bool CardBoxTabViewRequired()
        {
            return true;
        }

        protected virtual bool CardBoxHeaderRequired()
        {
            return true;
        }

        protected virtual float GetContentTopMargin()
        {
            return LayoutUtils.NAV_BAR_H;
        }

        protected virtual float GetContentBottomMargin()
        {
            return LayoutUtils.TAB_BAR_H;
        }

        /// <summary>
        /// With the tab strip, the table starts below it. For example, at scale 1 the top margin is
        /// NAV_BAR_H + 124; without the strip it is NAV_BAR_H.
        /// </summary>
        protected virtual float GetCardBoxTopMargin()
        {
            if (CardBoxTabViewRequired())
            {
                return GetCardBoxTabViewMaxY();
            }

            return GetContentTopMargin();
        }

        protected virtual float GetCardBoxBottomMargin()
        {
            return GetContentBottomMargin();
        }

        /// <summary>
        /// Uses the same scale that AddTabView applies to the tab clip.
        /// </summary>
        protected float GetCardBoxTabViewHeight()
        {
            float scale = GetResizedScale();
            return 124 * scale;
        }

        protected float GetCardBoxTabViewY()
        {
            return GetContentTopMargin();
        }

        protected float GetCardBoxTabViewMaxY()
        {
            return GetCardBoxTabViewY() + GetCardBoxTabViewHeight();
        }

        protected float GetResizedScale()
        {
            return LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
        }

        protected Rect GetCardBoxContentRect()
        {
            Rect rect = LayoutUtils.CalculateContentRect(GetCardBoxTopMargin(), GetCardBoxBottomMargin());
            return rect;
        }

        /// <summary>
        /// Rebuilds the table from scratch. It is inserted at child index 0 so the tab strip and
        /// bottom items stay above it, and it ends by creating or restoring the current state,
        /// which filters and builds the table.
        /// </summary>
        protected void AddCardBoxView()
        {
            RemoveCardBoxView();

            mCardBoxView_mc = new CardBoxView(GetCardBoxContentRect());
            mCardBoxView_mc.HeaderHidden = !CardBoxHeaderRequired();
            mCardBoxView_mc.DelegateAppearCard = DelegateAppearCard;
            mCardBoxView_mc.DelegateCreateCard = DelegateCreateCard;
            mCardBoxView_mc.DelegateCardList = DelegateCardList;
            mCardBoxView_mc.DelegateCardSort = GetCurrentCardSort;
            mCardBoxView_mc.SelectSortCallback = OnSelectSortCallback;
            mCardBoxView_mc.SelectFilterCallback = OnSelectFilterCallback;

            mView_mc.addChildAt(mCardBoxView_mc, 0);

            SetCardBoxState(CurrentCardBoxStateType);
        }

        /// <summary>
        /// Logs and returns if the subclass has no tab strip; does nothing if the strip already
        /// exists.
        /// </summary>
        protected void AddTabView()
        {
            if (CardBoxTabViewRequired() == false)
            {
                Debug.LogError("Bad method call.CardBoxTabViewRequired() is false.");
                return;
            }

            if (mTab_mc != null)
            {
                return;
            }

            MovieClip tab_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, "CardBoxTab");
            mTab_mc = new TabView(tab_mc, 2, delegate(TabView sender, int newIndex)
            {
                // newIndex indexes the displayable state list, so that list needs an entry for
                // every tab.
                CardBoxStateType newStateType = GetDisplayableCardBoxStateTypeList()[newIndex];
                SetCardBoxState(newStateType);
            });
            mTab_mc.AddTabCurrentStatusValueText(NumberStyle.CREAM100);
            mTab_mc.UpdateBaseLayerToTop();
            mView_mc.addChild(mTab_mc);

            float scale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
            mTab_mc.scaleY = mTab_mc.scaleX = scale;
            // Centres the scaled strip horizontally; for example, a stage width of 640 and a
            // scaled width of 600 give x = 20.
            mTab_mc.x = (LayoutUtils.STAGE_W - mTab_mc.width) * 0.5f;
            mTab_mc.y = GetCardBoxTabViewY();

            // Fills the count labels right away instead of waiting for a user-data update.
            UpdateCardBoxTab();
        }

        protected void RemoveTabView()
        {
            if (mTab_mc == null)
            {
                return;
            }

            mTab_mc.Destroy();
            mView_mc.removeChild(mTab_mc);
            mTab_mc = null;
        }

        /// <summary>
        /// Tab 0 shows the normal-card count and tab 1 the reinforce-card count, both against
        /// MaxBoxSlot.
        /// </summary>
        protected void UpdateCardBoxTab()
        {
            if (mTab_mc == null)
            {
                return;
            }

            mTab_mc.UpdateCurrentStatusValueTextAt(0, UserManager.Instance.User.CurrentNormalCard, UserManager.Instance.User.MaxBoxSlot);

            mTab_mc.UpdateCurrentStatusValueTextAt(1, UserManager.Instance.User.CurrentReinforceCard, UserManager.Instance.User.MaxBoxSlot);
        }

        /// <summary>
        /// Refreshes the flags on on-screen thumbnails only, without rebuilding or re-filtering the
        /// table.
        /// </summary>
        protected void UpdateVisibleThumbnails()
        {
            CardThumbnail[] visibleThumbnailArray = mCardBoxView_mc.GetVisibleThumbnails();
            for (int i = 0, length = visibleThumbnailArray.Length; i < length; i++)
            {
                CardThumbnail thumb = visibleThumbnailArray[i];
                UpdateThumbnail(thumb);
            }
        }

        /// <summary>
        /// Needs mDeckValidator to be set for the leader check.
        /// </summary>
        protected virtual void UpdateThumbnail(CardThumbnail thumb)
        {
            thumb.IsHelperCard = UserManager.Instance.User.Helper.IsExist(thumb.Card);
            thumb.IsLeaderCard = mDeckValidator.IsUsingLeaderCard(thumb.Card);
            thumb.IsFavoriteCard = UserManager.Instance.User.Favorite.IsExist(thumb.Card);
        }

        #endregion

        #region Update CardBox

        /// <summary>
        /// Removes every entry with the card's UqId from both the displayed list and the validator.
        /// The table is not reloaded here, so the caller must refresh the view.
        /// </summary>
        protected void RemoveCard(ImmutableCardModel card)
        {
            if (card == null)
            {
                return;
            }

            if (mFilteredCardList != null)
            {
                mFilteredCardList.RemoveAll(delegate(ImmutableCardModel c)
                {
                    return (c.UqId == card.UqId);
                });
            }

            if (mDeckValidator != null)
            {
                mDeckValidator.RemoveCardByUqId(card.UqId);
            }
        }

        #endregion

        #region DeckList

        /// <summary>
        /// Coroutine that yields each frame until the success callback stores the validator, then
        /// pauses 0.1 s. The error callback unlocks the scene and shows an alert but does not clear
        /// waiting.
        /// </summary>
        protected IEnumerator RetrieveDeckList()
        {
            bool waiting = true;

            DeckListAPI api = new DeckListAPI(UserManager.Instance.Session);
            api.RegisterCallback
            (
                delegate(AppAPI sender, DeckValidator deckValidator)
                {
                    waiting = false;
                    mDeckValidator = deckValidator;
                    // The fetched validator is set to this controller's deck type before any table
                    // is built from it.
                    mDeckValidator.ChangeTargetDeckType(mTargetDeckType);
                },
                delegate(AppAPI sender, APIError apiError)
                {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "閉じる");
                }
            );
            api.Send(mTargetDeckType, CanEvolutionFlagRequired());

            while (waiting)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.1f);
        }

        #endregion

        /// <summary>
        /// Bottom-anchors the item above the tab bar. For example, at scale 0.5 the default offset
        /// of 10 leaves a 5-unit gap.
        /// </summary>
        protected void AddToBottomCenter(AppDisplayObjectContainer target_mc, float offsetMarginBottom = 10)
        {
            mView_mc.addChild(target_mc);

            float scale = GetResizedScale();
            target_mc.scaleY = target_mc.scaleX = scale;
            target_mc.x = (LayoutUtils.STAGE_W - target_mc.width) * 0.5f;
            target_mc.y = LayoutUtils.STAGE_H - target_mc.height - GetContentBottomMargin() - (offsetMarginBottom * scale);
        }

        /// <summary>
        /// Re-sorts with the unchanged sort and reloads only the visible thumbnails.
        /// </summary>
        protected void ResortCardBox()
        {
            SortCardBox(GetCurrentCardSort(), false);
        }

        private List<ImmutableCardModel> GetCardBoxAllCardList()
        {
            return mDeckValidator.GetAllCardList();
        }

        #region Sort FilterInfo

        /// <summary>
        /// Opens the sort menu on the modal layer. On completion, the table is re-sorted and fully
        /// reloaded only if the chosen sort differs from the current one.
        /// </summary>
        private void OnSelectSortCallback()
        {
            mSortViewController = new CardSortMenuViewController(CameraHelper.ModalLayer, GetCurrentCardSortInfo().List, GetCurrentCardSort());
            mSortViewController.Appear(true);
            mSortViewController.CompleteCallback = delegate()
            {
                CardSort newCardSort = mSortViewController.ActiveCardSort;
                if (newCardSort != GetCurrentCardSort())
                {
                    SortCardBox(newCardSort, true);
                }

                DestroySortViewController();
            };
        }

        /// <summary>
        /// On completion, if the menu reports a change, the new checked indices are saved into the
        /// current state and the box is re-filtered from the top.
        /// </summary>
        private void OnSelectFilterCallback()
        {
            CardFilterInfoList filterInfo = CreateCurrentFilterInfoList();
            mFilterViewController = new MultiFilterViewController(CameraHelper.ModalLayer, filterInfo);
            mFilterViewController.Appear(true);
            mFilterViewController.CompleteCallback = delegate()
            {
                if (mFilterViewController.IsUpdatedState())
                {
                    CurrentCardBoxState.SetCheckedFilterList(filterInfo.GetCheckedIndexList());
                    FilterCardBox(true);
                }

                DestroyFilterViewController();
            };
        }

        /// <summary>
        /// The filter menu is told to disappear before it is destroyed; the sort menu is only
        /// destroyed.
        /// </summary>
        private void DestroyFilterViewController()
        {
            if (mFilterViewController != null)
            {
                mFilterViewController.Disappear(true);
                mFilterViewController.Destroy();
                mFilterViewController = null;
            }
        }

        private void DestroySortViewController()
        {
            if (mSortViewController != null)
            {
                mSortViewController.Destroy();
                mSortViewController = null;
            }
        }

        #endregion

        #region CardList

        private void RemoveCardBoxView()
        {
            if (mCardBoxView_mc != null)
            {
                mCardBoxView_mc.Destroy();
                mView_mc.removeChild(mCardBoxView_mc);
                mCardBoxView_mc = null;
            }
        }

        /// <summary>
        /// Stores the scroll offset in the current state so FilterCardBox can restore it when the
        /// tab is shown again.
        /// </summary>
        private void DelegateScroll(float now)
        {
            CurrentCardBoxState.ScrollY = now;
        }

        /// <summary>
        /// The new sort is written into the state's sort info first, so GetCurrentCardSort already
        /// returns it while the view reloads. The current filtered list is reordered without
        /// re-filtering.
        /// </summary>
        private void SortCardBox(CardSort newCardSort, bool isReloadTable)
        {
            ICardSortInfo sortInfo = GetCurrentCardSortInfo();
            sortInfo.CardSort = newCardSort;

            mFilteredCardList = CurrentCardBoxState.Sort(sortInfo.CardSort, mFilteredCardList);

            if (isReloadTable)
            {
                mCardBoxView_mc.ReloadTable();
            }
            else
            {
                mCardBoxView_mc.ReloadVisibleThumbnails();
            }
        }

        /// <summary>
        /// Re-filters from the validator's full card list. The scroll callback is cleared while the
        /// table is built so that no scroll reported during BuildTable overwrites the saved
        /// ScrollY.
        /// </summary>
        private void FilterCardBox(bool scrollToTop = false)
        {
            CardFilterInfoList filterInfo = CreateCurrentFilterInfoList();
            mFilteredCardList = CurrentCardBoxState.Filter(GetCurrentCardSort(), filterInfo, GetCardBoxAllCardList());

            mCardBoxView_mc.ScrollCallback = null;

            bool hasExistCheckedFilter = false;
            if (filterInfo != null)
            {
                hasExistCheckedFilter = filterInfo.IsExistCheckedFilter();
            }
            mCardBoxView_mc.BuildTable(hasExistCheckedFilter);

            mCardBoxView_mc.ScrollCallback = DelegateScroll;

            if (scrollToTop)
            {
                mCardBoxView_mc.ScrollToTop();
            }
            else
            {
                // Restores the offset last recorded for this state by DelegateScroll.
                mCardBoxView_mc.ScrollTo(CurrentCardBoxState.ScrollY);
            }
        }

        #endregion

        #region State

        /// <summary>
        /// Switches the active state: it resolves UNKNOWN, reuses or creates the state, syncs the
        /// tab highlight and then rebuilds the table.
        /// </summary>
        private void SetCardBoxState(CardBoxStateType newStateType)
        {
            if (newStateType == CardBoxStateType.UNKNOWN)
            {
                newStateType = GetFirstCardBoxStateType();
            }

            CurrentCardBoxStateType = newStateType;

            ICardBoxState newState = null;
            if (mCardBoxStates.ContainsKey(CurrentCardBoxStateType) == true)
            {
                newState = mCardBoxStates[CurrentCardBoxStateType];
            }

            // On the first visit to a type, the new state is cached and given a fresh sort info.
            if (newState == null)
            {
                CurrentCardBoxState = newState = CreateCardBoxState(CurrentCardBoxStateType);
                mCardBoxStates[newStateType] = newState;

                CardSortInfo newCardSortInfo = CreateCurrentCardSortInfo();
                newCardSortInfo.RestoreCardSort();
                CurrentCardBoxState.CardSortInfo = newCardSortInfo;
            }
            else
            {
                CurrentCardBoxState = newState;
            }

            if (mTab_mc != null)
            {
                // A type missing from the displayable list only logs an error and leaves the tab
                // highlight unchanged.
                int index = GetDisplayableCardBoxStateTypeList().IndexOf(CurrentCardBoxStateType);
                if (index < 0)
                {
                    Debug.LogError("CardBoxStateTypeが不正です。" + CurrentCardBoxStateType);
                }
                else
                {
                    mTab_mc.Update(index);
                }
            }

            FilterCardBox(false);
        }

        #endregion

        /// <summary>
        /// Keeps the tab counts current when user data changes.
        /// </summary>
        private void OnUserDataUpdated(object sender, UserDataUpdateEventArgs args)
        {
            UpdateCardBoxTab();
        }
    }
}
