/*
 * Drives the gift box screen, which has two tabs. Tab 0 lists pending gifts from GiftBoxListAPI,
 * and the other tab lists history from GiftBoxHistoryListAPI. After the SWF bundle loads, the
 * views are built and tab 0 is selected. Selecting a tab clears mCurrentGifts and loads the first
 * page; if the old list had new items, a check request is sent first. Scrolling to the bottom
 * loads the next page of 50, and every successful load goes through OnUpdateCurrentGifts, which
 * refreshes the badge, status bar, table layout and empty-state frame. Receiving one gift or all
 * gifts merges rewards into the user, then updates or reloads the list. Any API error shows an
 * alert and dismisses the screen.
 */
using System;
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Notifications;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Alerts;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers
{

public class GiftBoxViewController : AppViewController
{
    /// <summary>
    /// Page size for each list request; pages are requested by 1-based start position.
    /// </summary>
    private static readonly int RETRIEVE_COUNT = 50;
    /// <summary>
    /// Upper limit passed to both the receive-all alert and the receive-all request.
    /// </summary>
    private static readonly int RECEIVEALL_MAX_COUNT = 50;

    /// <summary>
    /// Receives the tab-0 badge count (or -1 if the tabs were never built) and is fired at most
    /// once by Dismiss.
    /// </summary>
    private Action<int> mDismissCallback;

    private Rect mContentRect;
    private float mResizedScale;

    private ListView<GiftBoxCell> mGiftBoxView_mc;
    private TabView mTab_mc;
    private GiftBoxStatusBar mStatus_mc;
    private MovieClip mEmpty_mc;
    private ModalCloseButton mClose_btn;

    private IEnumerator mRetrieveTask;
    private double mUpdatedTime;
    /// <summary>
    /// Holds the loaded page of the current tab; cell callbacks index into its List by cell index,
    /// so it must stay in step with the list view's cell count.
    /// </summary>
    private MutableGiftListModel mCurrentGifts = new MutableGiftListModel();

    public GiftBoxViewController(DisplayObjectContainer container, Action<int> dismissCallback) : base(container)
    {
        Content = Content.GIFTBOX;
        Title= "ギフトBOX";

        mDismissCallback = dismissCallback;

        mContentRect = LayoutUtils.CalculateContentRect(LayoutUtils.NAV_BAR_H, LayoutUtils.FOOTER_CLOSE_H);
        // Scale from the 1024-wide layout to the real content width; for example a 768-wide
        // content rect gives 0.75, applied to the tab view.
        mResizedScale = mContentRect.width / 1024f;
    }

    public override NavigationBarStyle PreferredNavigationBarStyle()
    {
        return NavigationBarStyle.TEAL;
    }

    public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
    {
        return NavigationBarTitleIcon.GIFTBOX;
    }

	public override Color PreferredNavigationBarTitleColor ()
	{
		return ReversidText.COLOR_YELLOW_ULTRA_LIGHT;
	}

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
        base.Appear(animated, destinationContent, navigationOptions);
        StartAppearTask();
    }

    public override bool PreferredNavigationBarShadowHidden()
    {
        return true;
    }

    public override void Disappear(bool animated)
    {
        // Stops any page load in progress so its callback does not touch views that RemoveViews is
        // about to tear down.
        if (mRetrieveTask != null)
        {
            UnityUtils.StopCoroutine(mRetrieveTask);
        }
        StopAppearTask();
        RemoveViews();
        base.Disappear(animated);
    }

    public override void Destroy()
    {
        RemoveViews();
        base.Destroy();
    }

    public int GetTotalBadge()
    {
        // Reads tab 0's badge, which OnUpdateCurrentGifts sets to TotalCount when tab 0 has
        // unopened gifts and to 0 otherwise.
        return (mTab_mc != null) ? mTab_mc.GetBadgeNumberAt(0) : -1;
    }

    protected override bool ContentNavigationBarShadowRequired()
    {
        return true;
    }

    #region Appear / Disappear

    private void StartAppearTask()
    {
        // The screen stays locked while the bundle loads; the unlock happens in the final step,
        // right before the views are built.
        MainScene.Instance.Lock(true);

        StopAppearTask();

        mAppearTask = Routine.Serial
        (
            LoadSwfBundles
            (
                LinkageSWF.GIFTBOX
            ),
            Routine.Func((Action)(() =>
            {
                MainScene.Instance.Unlock();

                AddViews();
                // Selecting tab 0 explicitly triggers the first load, because building the tab
                // view alone does not fetch gifts.
                mTab_mc.Update(0);
                OnSelectTab(mTab_mc, 0);
            }))
        );
        UnityUtils.StartCoroutine(mAppearTask);
    }

    private void AddViews()
    {
        AddGiftBoxView();
        AddTabView();
        AddCloseButton();
    }

    private void RemoveViews()
    {
        RemoveGiftBoxView();
        RemoveTabView();
        RemoveCloseButton();
    }

    #endregion

    #region GiftBox View

    private void AddGiftBoxView()
    {
        RemoveGiftBoxView();

        // The empty-state clip is stopped here and later moved to a frame per tab by
        // OnUpdateCurrentGifts.
        mEmpty_mc = LinkageSWF.CreateMovieClip(LinkageSWF.GIFTBOX, "GiftBoxEmpty");
        mEmpty_mc.stop();

        // The list view shows the empty clip when there are no cells and calls OnScrollToBottom to
        // request further pages.
        mGiftBoxView_mc = new ListView<GiftBoxCell>(mEmpty_mc, CreateGiftBoxCell, UpdateGiftBoxCell, OnScrollToBottom);
        mGiftBoxView_mc.MaskEnabled = true;
        mView_mc.addChild(mGiftBoxView_mc);
    }

    private GiftBoxCell CreateGiftBoxCell()
    {
        GiftBoxCell cell = new GiftBoxCell
        (
            // open
            sender =>
            {
                // The sender's index points into mCurrentGifts.List, which matches the count last
                // given to UpdateCellCount.
                var gift = mCurrentGifts.List[sender.Index];
                OnShowGift(gift);
            },
            // rewardselected
            sender =>
            {
                var gift = mCurrentGifts.List[sender.Index];
                OnSelectGift(gift);
            },
            // cardselected
            sender =>
            {
                var card = mCurrentGifts.List[sender.Index].Reward.Card;
                // A mutable copy is passed so the detail screen does not get the model held in the
                // gift list.
                PresentOthersCardDetail(card.CopyAsMutableCardModel());
            }
        );
        return cell;
    }

    private void UpdateGiftBoxCell(GiftBoxCell cell)
    {
        // Every cell gets the same mUpdatedTime, the clock reading taken at the last list update,
        // so time-dependent text stays consistent across cells.
        cell.Update(mUpdatedTime, mCurrentGifts.List[cell.Index]);
    }

    private void RemoveGiftBoxView()
    {
        // Only the reference is dropped here; the clip was handed to the list view, and the list
        // view's Destroy below handles it.
        mEmpty_mc = null;

        if (mGiftBoxView_mc != null)
        {
            mGiftBoxView_mc.Destroy();
            mView_mc.removeChild(mGiftBoxView_mc);
            mGiftBoxView_mc = null;
        }
    }

    #endregion

    #region Tab View

    private void AddTabView()
    {
        RemoveTabView();

        MovieClip tab_mc = LinkageSWF.CreateMovieClip(LinkageSWF.GIFTBOX, "GiftBoxTab");
        tab_mc.stopAll();

        // The receive-all status bar wraps a child clip of the tab art and starts hidden until a
        // load shows unopened gifts.
        MovieClip status_mc = tab_mc.getChildByName<MovieClip>("status_mc");
        mStatus_mc = new GiftBoxStatusBar
        (
            status_mc,
            OnClickReceiveAll
        );
        tab_mc.addChild(mStatus_mc);
        mStatus_mc.visible = false;

        mTab_mc = new TabView
        (
            tab_mc,
            2,
            OnSelectTab
        );
        mView_mc.addChild(mTab_mc);

        mTab_mc.UpdateBaseLayerToTop();
        // The status bar lives inside the tab clip, so this scale also applies to it;
        // OnUpdateCurrentGifts relies on that when placing the table.
        mTab_mc.scaleY = mTab_mc.scaleX = mResizedScale;
        // Centers the scaled tab view horizontally on the stage.
        mTab_mc.x = (LayoutUtils.STAGE_W - mTab_mc.width) * 0.5f;
        mTab_mc.y = mContentRect.y + (18f * mResizedScale);
    }

    private void RemoveTabView()
    {
        if (mTab_mc != null)
        {
            mTab_mc.Destroy();
            mView_mc.removeChild(mTab_mc);
            mTab_mc = null;
        }

        if (mStatus_mc != null)
        {
            mStatus_mc.Destroy();
            mStatus_mc = null;
        }
    }

    #endregion

    #region Close ButtonView

    private void AddCloseButton()
    {
        mClose_btn = new ModalCloseButton(OnClickClose, null);
        mView_mc.addChild(mClose_btn);
    }

    private void RemoveCloseButton()
    {
        if (mClose_btn != null)
        {
            mClose_btn.Destroy();
            mView_mc.removeChild(mClose_btn);
            mClose_btn = null;
        }
    }

    #endregion

    #region TabView

    private void OnSelectTab(TabView tabView, int newIndex)
    {
        // HasNew is read before Clear, because clearing discards the flag that decides whether a
        // check request is needed.
        bool hasNew = mCurrentGifts.HasNew();
        mCurrentGifts.Clear();

        if (hasNew)
        {
            // リトライあり
            mTab_mc.UpdateNewAt(mTab_mc.SelectedIndex, false);

            MainScene.Instance.Lock(true);
            GiftBoxCheckAPI api = new GiftBoxCheckAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                sender =>
                {
                    OnSelectTab(tabView, newIndex);
                },
                (sender, apiError) =>
                {
                    OnSelectTab(tabView, newIndex);
                }
            );
            api.Send();
            return;
        }

        // リトライなし
        StartRetrieveGifts(newIndex);
    }

    #endregion

    #region RetrieveGifts

    // スクロールが下まで行ったとき
    private void OnScrollToBottom()
    {
        // 読み込みタスク実行中
        if (mRetrieveTask != null)
        {
            return;
        }
        // これ以上読み込むものがない
        if (mCurrentGifts.List.Count >= mCurrentGifts.TotalCount)
        {
            return;
        }
        StartRetrieveGifts(mTab_mc.SelectedIndex);
    }
    
    private void StartRetrieveGifts(int newTabIndex)
    {
        // Only one load runs at a time; a tab switch cancels any page still loading for the
        // previous tab.
        if (mRetrieveTask != null)
        {
            UnityUtils.StopCoroutine(mRetrieveTask);
        }

        // The wrapper below clears mRetrieveTask when the load ends, and OnScrollToBottom checks
        // that field to tell whether a load is in progress.
        mRetrieveTask = RetrieveGifts(newTabIndex);
        IEnumerator task = Routine.Serial
        (
            mRetrieveTask,
            Routine.Func(() =>
            {
                mRetrieveTask = null;
            })
        );
        UnityUtils.StartCoroutine(task);
    }

    private IEnumerator RetrieveGifts(int newTabIndex)
    {
        MainScene.Instance.Lock(true);

        bool waiting = true;
        var session = UserManager.Instance.Session;
        // Tab 0 uses the pending-gift API, and any other index uses the history API, which the
        // code treats as a GiftBoxListAPI.
        GiftBoxListAPI api = newTabIndex == 0 ? new GiftBoxListAPI(session, mCurrentGifts) : new GiftBoxHistoryListAPI(session, mCurrentGifts);
        api.RegisterCallback
        (
            (sender, gifts) =>
            {
                MainScene.Instance.Unlock();
                waiting = false;

                // The model returned by the API replaces the field, so later cell lookups and the
                // next page's offset use it.
                mCurrentGifts = gifts;
                OnUpdateCurrentGifts();
            },
            (sender, apiError) =>
            {
                MainScene.Instance.Unlock();
                OnAPIError(apiError);
            }
        );
        // Requests from the position after the last loaded item: with an empty list this asks for
        // 1 to 50, and with 50 loaded, 51 to 100.
        api.Send(mCurrentGifts.List.Count + 1, RETRIEVE_COUNT);

        while (waiting)
        {
            yield return null;
        }
    }

    private void OnUpdateCurrentGifts()
    {
        mUpdatedTime = APIClock.Instance.Now;

        // The status bar, which shows TotalCount, appears only when there are unopened gifts.
        mStatus_mc.visible = mCurrentGifts.HasUnopened();
        if (mStatus_mc.visible)
        {
            mStatus_mc.SetNumber(mCurrentGifts.TotalCount);
        }

        mTab_mc.UpdateBadgeNumberAt(mTab_mc.SelectedIndex, mCurrentGifts.HasUnopened() ? mCurrentGifts.TotalCount : 0);
        mTab_mc.UpdateNewAt(mTab_mc.SelectedIndex, mCurrentGifts.HasNew());
        mTab_mc.SetNewIconY(-8f);

        // The offset below the tab art is measured in the tab clip's own units, and the bar's
        // height counts only when the bar is visible.
        float marginTop = mStatus_mc.y + GiftBoxStatusBar.PSD_NEGATIVE_MARGIN_TOP + (mStatus_mc.visible ? GiftBoxStatusBar.PSD_BAR_HEIGHT : 0f);
        // Multiplying by mResizedScale converts the tab-local offset to stage units, because the
        // status bar is scaled with the tab clip.
        float tableBottom = mTab_mc.y + (marginTop * mResizedScale);
        Rect rect = LayoutUtils.CalculateContentRect(tableBottom, LayoutUtils.FOOTER_CLOSE_H);

        mGiftBoxView_mc.UpdateTableRect(rect, -4f, 44f, 30f);
        mGiftBoxView_mc.UpdateCellCount(mCurrentGifts.List.Count);

        // Frames are 1-based, so tab 0 shows frame 1 of the empty clip and tab 1 shows frame 2.
        mEmpty_mc.gotoAndStop(mTab_mc.SelectedIndex + 1);

        if (mTab_mc.SelectedIndex == 0)
        {
            // The expiry notification time comes only from the pending tab, because history gifts
            // are not waiting to be received.
            LocalNotification<GiftExpiredNotification>.Instance.ClosestExpireTime = mCurrentGifts.GetClosestExpireTime();
        }
    }

    #endregion

    #region Open/Select/Error

    private void OnShowGift(IGift gift)
    {
        GiftAlert alert = new GiftAlert
        (
            gift,
            (sender, index) =>
            {
                // The gift is received only when the positive button is chosen; closing the alert
                // any other way leaves it untouched.
                if (sender.IsSelectPositive)
                {
                    OnSelectGift(gift);
                }
            }
        );
        alert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
    }

    private void OnSelectGift(IGift gift)
    {
        // When the reinforce-card box is full and the gift is a reinforce card, the player is
        // asked to confirm before anything is received.
        if (UserManager.Instance.User.IsMaxReinforceBoxSlot && gift.Reward.Type == RewardType.CARD && gift.Reward.Card.CardType == StaticData.Instance.ReinforceCardType)
        {
            ConfirmMaxBoxSlot(
                success =>
                {
                    if (success)
                    {
                        // After a successful confirmation the gift goes through OnSelectGift
                        // again, so the slot checks are repeated before receiving.
                        OnSelectGift(gift);
                        return;
                    }
                },
                selectedAlertButtonIndex =>
                {
                    switch(selectedAlertButtonIndex)
                    {
                        // Buttons 1 and 2 both close the gift box, and any other index leaves it
                        // open.
                        case 1:
                            OnClickClose();
                            break;
                        case 2:
                            OnClickClose();
                            break;
                    }
                }
            );
        }
        else if (UserManager.Instance.User.IsMaxNormalBoxSlot && gift.Reward.Type == RewardType.CARD && gift.Reward.Card.CardType != StaticData.Instance.ReinforceCardType)
        {
            ConfirmMaxBoxSlot(
                success =>
                {
                    if (success)
                    {
                        OnSelectGift(gift);
                        return;
                    }
                },
                selectedAlertButtonIndex =>
                {
                    switch(selectedAlertButtonIndex)
                    {
                        case 1:
                            OnClickClose();
                            break;
                        case 2:
                            OnClickClose();
                            break;
                    }
                }
            );
        }else{
            // Non-card rewards, and cards whose box has room, are received right away.
            UnityUtils.StartCoroutine(ReceiveGift(gift));
        }
    }

    private IEnumerator ReceiveGift(IGift gift)
    {
        MainScene.Instance.Lock(true);

        bool waiting = false;
        GiftBoxReceiveAPI api = new GiftBoxReceiveAPI(UserManager.Instance.Session);
        api.RegisterCallback
        (
            (sender, result) =>
            {
                MainScene.Instance.Unlock();
                waiting = false;

                OnReceiveSuccess(result);
            },
            (sender, apiError) =>
            {
                MainScene.Instance.Unlock();
                OnAPIError(apiError);
            }
        );
        api.Send(gift);
        
        while (waiting)
        {
            yield return null;
        }
    }

    private void OnReceiveSuccess(ImmutableReceiveGiftModel result)
    {
        // Rewards are merged into the user before the list is touched, so other screens reflect
        // them even if the list is not refreshed.
        UserManager.Instance.MergeDistRewards(result.DistRewards, true);

        // The list is refreshed only when rewards were actually given and the target gift was
        // found and removed.
        if (!result.DistRewards.IsEmpty && mCurrentGifts.Remove(result.TargetGift))
        {
            OnUpdateCurrentGifts();
        }

        // A result alert is shown in every case, including when nothing was removed from the list.
        Alert.Create(CameraHelper.AlertLayer, result.Title, result.Message, null, "閉じる", "sfx_sys005");
    }

    private void OnClickReceiveAll(UIButton button)
    {
        GiftReceiveAllAlert alert = new GiftReceiveAllAlert
        (
            RECEIVEALL_MAX_COUNT,
            (sender, index) =>
            {
                // Index 0 receives everything; index 1 passes "card" and index 2 passes
                // "reinforce_card" as the type to exclude.
                switch (index)
                {
                    case 0:
                        UnityUtils.StartCoroutine(ReceiveAllGift(null));
                        break;

                    case 1:
                        UnityUtils.StartCoroutine(ReceiveAllGift("card"));
                        break;

                    case 2:
                        UnityUtils.StartCoroutine(ReceiveAllGift("reinforce_card"));
                        break;
                }
            }
        );
        alert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
    }

    private IEnumerator ReceiveAllGift(string excludeType)
    {
        MainScene.Instance.Lock(true);

        bool waiting = false;
        GiftBoxReceiveAllAPI api = new GiftBoxReceiveAllAPI(UserManager.Instance.Session);
        api.RegisterCallback
        (
            (sender, result) =>
            {
                MainScene.Instance.Unlock();
                waiting = false;

                UnityUtils.StartCoroutine(OnReceiveAllSuccess(result));
            },
            (sender, apiError) =>
            {
                MainScene.Instance.Unlock();
                OnAPIError(apiError);
            }
        );
        api.Send(excludeType, RECEIVEALL_MAX_COUNT);

        while (waiting)
        {
            yield return null;
        }
    }

    private IEnumerator OnReceiveAllSuccess(ImmutableReceiveGiftModel result)
    {
        UserManager.Instance.MergeDistRewards(result.DistRewards, true);

        // The message alert and the error alert are shown one after the other; each must be closed
        // before the next step runs.
        if (!string.IsNullOrEmpty(result.Message))
        {
            bool waitingMessageAlert = true;
            Alert.Create(CameraHelper.AlertLayer, result.Title, result.Message, (sender, index) =>
            {
                waitingMessageAlert = false;
            }, "閉じる", "sfx_sys005");

            yield return new WaitWhile(() => waitingMessageAlert);
        }

        if (!string.IsNullOrEmpty(result.ErrorMessage))
        {
            bool waitingErrorMessageAlert = true;
            Alert.Create(CameraHelper.AlertLayer, result.Title, result.ErrorMessage, (sender, index) =>
            {
                waitingErrorMessageAlert = false;
            }, "閉じる", "sfx_sys005");

            yield return new WaitWhile(() => waitingErrorMessageAlert);
        }

        // Reselecting the current tab clears the list and reloads it from position 1, because
        // receive-all can remove gifts from any page.
        OnSelectTab(mTab_mc, mTab_mc.SelectedIndex);
    }

    private void OnAPIError(APIError apiError)
    {
        // Stops the appear sequence so it cannot build views after the error alert has been
        // raised.
        StopAppearTask();

        AlertsFactory.CreateAPIError(
            CameraHelper.AlertLayer,
            apiError,
            (alert, index) =>
            {
                // Closing the error alert always dismisses the whole gift box.
                Dismiss();
            },
            "閉じる"
        );
    }

    #endregion

    #region Other

    private void OnClickClose()
    {
        // A check request is sent without waiting for its result, so dismissal does not depend on
        // it.
        if (mCurrentGifts.HasNew())
        {
            GiftBoxCheckAPI api = new GiftBoxCheckAPI(UserManager.Instance.Session);
            api.Send();
        }

        Dismiss();
    }

    private void Dismiss()
    {
        // The callback is cleared after the first call, so repeated close or error paths report
        // the badge count only once.
        if (mDismissCallback != null)
        {
            mDismissCallback(GetTotalBadge());
            mDismissCallback = null;
        }
    }

    #endregion
}
} // namespace BraleZo.ReversiD.Main.Controllers
