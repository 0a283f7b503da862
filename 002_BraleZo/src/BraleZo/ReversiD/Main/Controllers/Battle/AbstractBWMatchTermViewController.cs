/*
 * Drives the detail screen for a black/white team match area, one screen per schedule term.
 * `Create` reads the area's current schedule term and returns the matching subclass. `AddViews`
 * adds the header, measures the content rect and derives a scale from its width. It then builds a
 * scroll view that holds the subclass's content at that scale. Subclasses shape the scroll area
 * through the overridable height, padding and content hooks. The gauge view, when a subclass adds
 * it, opens the ranking screen on a given tab. `RemoveViews` tears down the gauge, then the scroll
 * view, then the base views.
 */
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.Battle;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Controllers;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
	public class AbstractBWMatchTermViewController : AbstractBattleDetailViewController
	{
		protected BattleScheduleTerm mTerm;
		protected BWMatchInfoModel mBWMatchInfo; // cannot readonly, because exchange necessary
		/// <summary>
		/// Bundle names for this match: a fixed prefix plus the battle area id, set once in the
		/// constructor and passed to the gauge view and to subclass views and loaders.
		/// </summary>
		protected string[] mCustomSwfName;
		private ScrollView mScrollView_mc;
		protected AppDisplayObjectContainer mContent_mc;
		private BWMatchVSGaugeView mGaugeView_mc;
		/// <summary>
		/// Content rect width divided by the 1024-unit design width, set in `AddViews`; a 768-wide
		/// rect gives 0.75.
		/// </summary>
		private float mResizedScale;
		/// <summary>
		/// Filled by `AddViews` before `AddScrollView` reads its height, width and top.
		/// </summary>
		protected Rect mContentRect;

		public AbstractBWMatchTermViewController (DisplayObjectContainer container, BattleScheduleTerm term, BWMatchInfoModel bwMatchInfo) : base (container, Content.PVP_BWMATCH, bwMatchInfo.BattleArea)
		{
			mTerm = term;
			mBWMatchInfo = bwMatchInfo;
			mCustomSwfName = new string[] { "bwmatch", mBWMatchInfo.BattleArea.Id };
		}

		/// <summary>
		/// In the BATTLE term, an area whose team is UNKNOWN gets the entry controller, which lets
		/// the user pick a team; any other team gets the regular battle controller. An unrecognised
		/// term is logged and null is returned, so callers must handle null.
		/// </summary>
		public static AbstractBWMatchTermViewController Create (DisplayObjectContainer container, BWMatchInfoModel bwMatchInfo, BWMatchAreaModel bannerBWMatchArea)
		{
			ImmutableBattleScheduleModel currentSchedule = BattleAreaHelper.GetScheduleNow (bwMatchInfo.BattleArea);
			AbstractBWMatchTermViewController viewController = null;
			switch (currentSchedule.Term) {
			case BattleScheduleTerm.BATTLE:
				if (bwMatchInfo.BattleArea.Team == BWMatchTeam.UNKNOWN) {
					viewController = new BWMatchBattleTermEntryViewController (container, bwMatchInfo, bannerBWMatchArea);
				} else {
					viewController = new BWMatchBattleTermViewController (container, bwMatchInfo);
				}
				break;
			case BattleScheduleTerm.TOTALIZATION:
				viewController = new BWMatchTotalizationTermViewController (container, bwMatchInfo);
				break;
			case BattleScheduleTerm.RESULT:
				viewController = new BWMatchResultTermViewController (container, bwMatchInfo);
				break;
			default:
				UnityEngine.Debug.LogError ("白黒マッチ Invalid term: " + currentSchedule.Term);
				break;
			}
			return (viewController);
		}

		/// <summary>
		/// The right item is set only when a navigation controller is attached; tapping it opens
		/// the area's description page.
		/// </summary>
		public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);
			if (NavigationController != null) {
				var rightItem = new NavigationBarRightItemDetail (() => {
					PresentDetailWebViewController ();
				});
				NavigationController.NavigationBar.SetRightItem (rightItem, 12f);
			}
		}

		public override void Disappear (bool animated)
		{
			NavigationController.NavigationBar.SetRightItem (null, 12f);
			base.Disappear (animated);
		}

		/// <summary>
		/// The scale must be computed before `AddScrollView`, because both the content scale and
		/// the paddings are multiplied by it.
		/// </summary>
		protected override void AddViews ()
		{
			AddHeaderView ();
			mContentRect = GetContentRect ();
			mResizedScale = mContentRect.width / 1024f;
			AddScrollView ();
		}

		protected override void RemoveViews ()
		{
			RemoveGaugeView ();
			RemoveScrollView ();
			base.RemoveViews ();
		}

        protected virtual AppDisplayObjectContainer CreateContent()
        {
            return new AppDisplayObjectContainer();
        }

		protected virtual float GetScrollAreaHeight ()
		{
			return mContentRect.height;
		}

        /// <summary>
        /// Paddings are in design units and `AddScrollView` multiplies them by `mResizedScale`; the
        /// default 40 at scale 0.75 becomes 30.
        /// </summary>
        protected virtual float GetScrollPaddingTop()
        {
            return 40f;
        }

        protected virtual float GetScrollPaddingBottom()
        {
            return 0f;
        }

        protected void PushRankingViewController (int tabIndex)
        {
            BWMatchRankingViewController viewController = new BWMatchRankingViewController(mContainer_mc, mBWMatchInfo, tabIndex);
            NavigationController.PushViewController(viewController);
        }

        protected void PresentDetailWebViewController ()
        {
            PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, mBWMatchInfo.BattleArea.DescriptionURL);
        }

        /// <summary>
        /// Expects the term view clip to have a child named "gauge". The entry tap opens ranking
        /// tab 0; a leader tap opens tab 1 for team W and tab 2 for any other team.
        /// </summary>
        protected void AddGaugeView (MovieClip termView_mc)
        {
            MovieClip gauge_mc = termView_mc.getChildByName("gauge") as MovieClip;
            mGaugeView_mc = new BWMatchVSGaugeView(gauge_mc, mCustomSwfName);
            mGaugeView_mc.SetEntryCallback(() => {
                PushRankingViewController(0);
            });
            mGaugeView_mc.SetLeaderCallback((team) => {
                UnityEngine.Debug.Log(team + "ランキング表示！");
                PushRankingViewController(team == BWMatchTeam.W ? 1 : 2);
            });
            mGaugeView_mc.SetLeaders(mBWMatchInfo.WhiteLeader, mBWMatchInfo.BlackLeader);
            mGaugeView_mc.SetWinCounts(mBWMatchInfo.WhiteWinCount, mBWMatchInfo.BlackWinCount);
            mGaugeView_mc.SetTeam(mBWMatchInfo.BattleArea.Team);
            termView_mc.addChild(mGaugeView_mc);
        }

        /// <summary>
        /// The content is scaled before it is measured, so its width and height are already in
        /// stage units. The scroll view is inserted at index 0, so views added earlier, such as the
        /// header, draw above it.
        /// </summary>
        private void AddScrollView ()
        {
            float width = LayoutUtils.STAGE_W;
            float height = GetScrollAreaHeight ();
            float paddingTop = GetScrollPaddingTop () * mResizedScale;
            float paddingBottom = GetScrollPaddingBottom () * mResizedScale;
            mScrollView_mc = new ScrollView (width, height, paddingTop, paddingBottom);

            mContent_mc = CreateContent ();
            mContent_mc.scaleX = mContent_mc.scaleY = mResizedScale;
            mScrollView_mc.AddItem (mContent_mc);
            // Centres the scaled content horizontally: with a 1024 stage and 768-wide content, x =
            // (1024 − 768) × 0.5 = 128.
            mContent_mc.x = (LayoutUtils.STAGE_W - (float) mContent_mc.width) * 0.5f;
            // The scroll extent uses the full stage width and the scaled content height.
            Vector2 contentSize = new Vector2 (width, (float) mContent_mc.height);
            mScrollView_mc.ContentSize = contentSize;
            mScrollView_mc.ScrollBarHidden = true;
            mView_mc.addChildAt (mScrollView_mc, 0);
            mScrollView_mc.x = 0f;
            mScrollView_mc.y = mContentRect.y;
        }

        /// <summary>
        /// The null checks make repeated calls harmless, which matters because subclasses may call
        /// `RemoveViews` before rebuilding. The content is destroyed before the scroll view that
        /// holds it.
        /// </summary>
        private void RemoveScrollView ()
        {
            if (mContent_mc != null)
            {
                mContent_mc.Destroy();
                mContent_mc = null;
            }
            if (mScrollView_mc != null)
            {
                mScrollView_mc.Destroy();
                mView_mc.removeChild(mScrollView_mc);
                mScrollView_mc = null;
            }
        }

        /// <summary>
        /// The gauge is detached from whichever parent it was added to in `AddGaugeView`.
        /// </summary>
        private void RemoveGaugeView ()
        {
            if (mGaugeView_mc != null) {
                mGaugeView_mc.Destroy ();
                mGaugeView_mc.parent.removeChild (mGaugeView_mc);
                mGaugeView_mc = null;
            }
        }
	}
}
