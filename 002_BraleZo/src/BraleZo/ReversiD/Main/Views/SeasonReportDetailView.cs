/*
 * Shows the details of one season report: a class match info plate with a ranking callback and a
 * battle record plate, inside a scroll view that fills the area below the profile header and nav
 * bar. The constructor adds the children, scales the asset to the content width and then wraps it
 * in the scroll view; that order is needed because the scroll content size is taken from the
 * scaled asset height.
 */
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views
{
    public class SeasonReportDetailView : AppDisplayObjectContainer
    {
        private float mPaddingTop;
        private float mResizedScale;
        private Rect mContentRect;
        private ImmutableSeasonReportDetailModel mDetail;
        private System.Action mRankingCallback;
        private ScrollView mScrollView_mc;
        private ClassMatchInfoPlateViewBase mInfoPlate_mc;
        private ClassMatchBattleRecordView mBattleRecord_mc;
    
        public SeasonReportDetailView(
            ImmutableSeasonReportDetailModel detail,
            System.Action rankingCallback
        ) {
            mContentRect        = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            // The asset is laid out for a width of 1024, so a 768-wide area gives a scale of 0.75
            // and a top padding of 4.5.
            mResizedScale       = mContentRect.width / 1024f;
            mPaddingTop         = 6f * mResizedScale;
            mDetail             = detail;
            mRankingCallback    = rankingCallback;
            AddChildren();
            Layout();
            AddScrollView();
        }
        
        public override void Destroy() {
            // The constructor always creates all three, so they are destroyed without null checks.
            mInfoPlate_mc.Destroy();
            mBattleRecord_mc.Destroy();
            mScrollView_mc.Destroy();
            base.Destroy();
        }

        protected override void Layout() {
            base.Layout();
            Scale(mAsset_mc, mResizedScale);
        }

        private void AddChildren() {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH, "SeasonReportDetailView"));
            AddClassMatchInfoPlate();
            AddBattleRecordPlate();
        }

        private void AddScrollView() {
            float width          = mContentRect.width;
            float height         = mContentRect.height;
            mScrollView_mc      = new ScrollView(width, height, mPaddingTop, 0, 0);
            
            mScrollView_mc.AddItem(mAsset_mc);
            float contentSize_w  = width;
            // Adds a 20-unit margin, scaled, below the asset, for example 15 at scale 0.75.
            float contentSize_h  = mAsset_mc.height + 20f * mResizedScale;
            mScrollView_mc.ContentSize = new Vector2(contentSize_w, contentSize_h);
            mScrollView_mc.ScrollBarHidden = true;
            
            // Inserting at index 0 keeps the scroll view beneath any other child of this
            // container.
            addChildAt(mScrollView_mc, 0);
            mScrollView_mc.x     = mContentRect.x;
            mScrollView_mc.y     = mContentRect.y;
        }
        
        private void AddClassMatchInfoPlate() {
			mInfoPlate_mc = ClassMatchInfoPlateViewBase.Create(
				mDetail.Status,
				mRankingCallback	
			);
			mAsset_mc.addChild(mInfoPlate_mc);
        }
        
        private void AddBattleRecordPlate() {
            // The record view wraps the asset's existing child clip and fills it from the detail's
            // battle record.
            MovieClip battleRecordPlate = AsMovieClip(mAsset_mc, "battleRecordPlate_mc");
            mBattleRecord_mc = new ClassMatchBattleRecordView(battleRecordPlate, mDetail.BattleRecord);
            mAsset_mc.addChild(mBattleRecord_mc);
        }
    }
}
