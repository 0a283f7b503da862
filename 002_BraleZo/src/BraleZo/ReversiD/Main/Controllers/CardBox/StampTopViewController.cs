/*
 * Shows the user's stamp sets as a tabbed grid with three action buttons beneath it, and sends
 * taps on the grid or buttons to the controllers that edit or browse stamps. On the first Appear
 * it locks the scene, fetches the stamp set once, loads two SWF bundles and then builds the views.
 * Later Appear calls skip the fetch and loading and rebuild the views from the cached mStampSet.
 * Disappear tears every view down, so views exist only while the screen is shown, but the fetched
 * model is kept. The selected tab survives rebuilds through the static LAST_TAB_INDEX, which
 * Destroy resets to the first tab.
 */
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
    public class StampTopViewController : AppViewController
    {
        /// <summary>
        /// Unscaled design height of the stamp set layout. It is multiplied by mResizedScale to
        /// centre the view vertically in mContentRect.
        /// </summary>
        private static readonly float PSD_VIEW_HEIGHT = 1067.0F;

        /// <summary>
        /// Static so the chosen tab outlives this controller's views. It is written on Disappear,
        /// read when the views are rebuilt and reset to 0 on Destroy.
        /// </summary>
        public static int LAST_TAB_INDEX = 0;

        private StampSetModel mStampSet;
        private StampSetView mStampSetView_mc;
        private MovieClip mButtons_mc;
        private UIShiftDownButton mSwap_btn;
        private UIShiftDownButton mChangeAll_btn;
        private UIShiftDownButton mList_btn;

        private Rect mContentRect;
        private float mResizedScale;

        /// <summary>
        /// Set only after the whole load sequence has finished. Later Appear calls then rebuild the
        /// views without fetching or loading again.
        /// </summary>
        private bool mIsCompletedAppearTask;

        public StampTopViewController(DisplayObjectContainer container) : base(container)
        {
            Content = Content.STAMP_TOP;
            Title = "スタンプ設定";

            mContentRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
            // The layout is drawn for a 1024-wide area. For example, a content width of 768 gives
            // a scale of 0.75, which is applied to both the grid and the buttons.
            mResizedScale = mContentRect.width / 1024.0f;
        }

        #region my methods

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            NavigationController.NavigationBar.HiddenDetail = true;

            // Views are removed on every Disappear, so each Appear has to rebuild them. Only an
            // Appear before the first completed load needs the fetch and the bundle loading.
            if (mIsCompletedAppearTask)
            {
                OnCompleteAppearTask();
            }
            else
            {
                StartAppearTask();
            }
        }

        public override void Disappear(bool animated)
        {
            if (mStampSetView_mc != null)
            {
                // Read here because RemoveViews below clears mStampSetView_mc.
                LAST_TAB_INDEX = mStampSetView_mc.TabIndex;
            }

            StopAppearTask();
            RemoveViews();
            // Closes any detail opened through StampDetailViewController.Create from the grid's
            // second callback, so it does not stay up after this screen's views are removed.
            StampDetailViewController.Dissmiss();

            base.Disappear(animated);
        }

        public override void Destroy()
        {
            LAST_TAB_INDEX = 0;

            base.Destroy();
        }

        private void StartAppearTask()
        {
            // Cancels a sequence still running from an earlier Appear, so two never run at once.
            StopAppearTask();

            // Input stays locked until the final step unlocks it, or until OnAPIError does.
            MainScene.Instance.Lock(true);

            mAppearTask = Routine.Serial(
                RetrieveStampSet(),
                LoadSwfBundles(LinkageSWF.COMMON_STAMP_UI, LinkageSWF.STAMP_BOX),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();

                    OnCompleteAppearTask();
                    mIsCompletedAppearTask = true;
                })
            );

            UnityUtils.StartCoroutine(mAppearTask);
        }

        /// <summary>
        /// Finishes at once when the model is already cached. Otherwise it yields every frame until
        /// the success callback stores the result. On failure waiting is never cleared, but
        /// OnAPIError stops the whole task, so this loop is not resumed.
        /// </summary>
        private IEnumerator RetrieveStampSet()
        {
            if (mStampSet != null)
            {
                yield break;
            }

            bool waiting = true;

            ImmutableSessionModel session = UserManager.Instance.Session;

            StampListAPI api = new StampListAPI(session);
            api.RegisterCallback(
                (AppAPI sender, StampSetModel stampSet) =>
                {
                    waiting = false;
                    mStampSet = stampSet;
                },
                (AppAPI sender, APIError apiError) =>
                {
                    OnAPIError(apiError);
                }
            );
            api.Send();

            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Stops the appear sequence, releases the scene lock taken in StartAppearTask and shows an
        /// error alert. No views are built and mIsCompletedAppearTask stays false, so the next
        /// Appear retries from the fetch.
        /// </summary>
        protected void OnAPIError(APIError apiError)
        {
            StopAppearTask();

            MainScene.Instance.Unlock();

            AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "閉じる");
        }

        /// <summary>
        /// Needs mStampSet to be set and SetCount to hold at least two entries. TabIndex can only
        /// be restored after AddViews, because the view does not exist before then.
        /// </summary>
        private void OnCompleteAppearTask()
        {
            AddViews();
            mStampSetView_mc.TabIndex = LAST_TAB_INDEX;
            // StampList is converted element by element to IStamp, the element type the view
            // takes.
            mStampSetView_mc.Update(mStampSet.StampList.ConvertAll(stamp => (IStamp)stamp), mStampSet.SetCount[0], mStampSet.SetCount[1]);
        }

        private void AddViews()
        {
            // The order matters because AddButtons positions itself from the grid's final x, y and
            // height.
            AddStampSetView();
            AddButtons();
        }

        private void AddStampSetView()
        {
            // The first callback opens the single-stamp change screen for the tapped slot, and the
            // second shows that stamp's detail. Both cast IStamp back to StampModel, and the first
            // shares mStampSet with the pushed controller.
            mStampSetView_mc = new StampSetView(
                (int[] setIndex, IStamp stamp) =>
                {
                    StampChangeSoloViewController stampChangeSoloViewController = new StampChangeSoloViewController(setIndex, stamp as StampModel, NavigationController.ContentView, mStampSet);
                    NavigationController.PushViewController(stampChangeSoloViewController);
                },
                (int[] setIndex, IStamp stamp) =>
                {
                    StampDetailViewController.Create(stamp as StampModel);
                }
            );
            mStampSetView_mc.EnableEmptyButton = true;
            mStampSetView_mc.scaleX = mStampSetView_mc.scaleY = mResizedScale;
            mView_mc.addChild(mStampSetView_mc);
            // Centres horizontally on the measured scaled width, but vertically on the scaled
            // design height. For example, a 900-high area at scale 0.75 gives a y offset of (900 −
            // 800.25) / 2 ≈ 49.9.
            mStampSetView_mc.x = mContentRect.x + (mContentRect.width - mStampSetView_mc.width) * 0.5F;
            mStampSetView_mc.y = mContentRect.y + (mContentRect.height - PSD_VIEW_HEIGHT * mResizedScale) * 0.5F;
        }

        private void AddButtons()
        {
            mButtons_mc = LinkageSWF.CreateMovieClip(LinkageSWF.STAMP_BOX, "StampTopButtons");

            MovieClip swapButtonAsset = mButtons_mc.getChildByName<MovieClip>("swap_btn");
            mSwap_btn = new UIShiftDownButton(
                swapButtonAsset,
                (btn) =>
                {
                    // The reorder screen gets mContainer_mc rather than ContentView, along with
                    // the grid's current y.
                    NavigationController.PushViewController(new StampOrderViewController(mContainer_mc, mStampSet, mStampSetView_mc.y));
                }
            );

            MovieClip changeAllButtonAsset = mButtons_mc.getChildByName<MovieClip>("changeall_btn");
            mChangeAll_btn = new UIShiftDownButton(
                changeAllButtonAsset,
                (btn) =>
                {
                    // Hands over the tab selected at the time of the tap, along with the shared
                    // mStampSet.
                    StampChangeAllViewController stampChangeAllViewController = new StampChangeAllViewController(mStampSetView_mc.TabIndex, NavigationController.ContentView, mStampSet);
                    NavigationController.PushViewController(stampChangeAllViewController);
                }
            );

            MovieClip listButtonAsset = mButtons_mc.getChildByName<MovieClip>("stamplist_btn");
            mList_btn = new UIShiftDownButton(
                listButtonAsset,
                (btn) =>
                {
                    StampBoxViewController stampBoxViewController = new StampBoxViewController(NavigationController.ContentView, mStampSet);
                    NavigationController.PushViewController(stampBoxViewController);
                }
            );

            // The buttons use the same scale and sit flush under the grid, left-aligned with it.
            mButtons_mc.scaleX = mButtons_mc.scaleY = mResizedScale;
            mView_mc.addChild(mButtons_mc);
            mButtons_mc.x = mStampSetView_mc.x;
            mButtons_mc.y = mStampSetView_mc.y + mStampSetView_mc.height;
        }

        private void RemoveViews()
        {
            // Each part is destroyed and its field nulled, so Appear can rebuild from scratch and
            // a repeated call does nothing.
            if (mStampSetView_mc != null)
            {
                mStampSetView_mc.Destroy();
                mView_mc.removeChild(mStampSetView_mc);
                mStampSetView_mc = null;
            }

            if (mSwap_btn != null)
            {
                mSwap_btn.Destroy();
                mSwap_btn = null;
            }

            if (mChangeAll_btn != null)
            {
                mChangeAll_btn.Destroy();
                mChangeAll_btn = null;
            }

            if (mList_btn != null)
            {
                mList_btn.Destroy();
                mList_btn = null;
            }

            if (mButtons_mc != null)
            {
                mView_mc.removeChild(mButtons_mc);
                mButtons_mc = null;
            }
        }

        #endregion
    }
}
