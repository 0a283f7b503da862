/*
 * Builds the class match top screen inside a given content rectangle. The constructor picks one
 * layout from the season report state: during totalization it shows the info plate, a positioned
 * message block and a season report button with no footer; otherwise it shows the info, daily
 * battle and stock plates, a season report button and a battle start footer showing the required
 * stamina. The asset is then scaled to the content width and wrapped in a scroll view sized around
 * the footer. A clock tick handler watches the half stamina bonus and refreshes the footer's
 * stamina once that bonus is no longer active.
 */
using UnityEngine;
using System;
using pumpkin.display;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Battle;

namespace BraleZo.ReversiD.Main.Views
{
    public class ClassMatchTopView : AppDisplayObjectContainer
    {
        private float mPaddingTop;
        private float mResizedScale;
        private Rect mContentRect;
        private ImmutableClassMatchInfoModel mClassMatchInfo;
        private ImmutableBonusListModel mActiveBonusList;
        private ScrollView mScrollView_mc;
        private ClassMatchInfoPlateViewBase mInfoPlateView_mc;
        private ClassMatchDailyBattleInfoPlate mClassMatchDailyBattleInfoPlate;
        private ClassMatchStockPlate mClassMatchStockPlate;
        private BattleStartFooterView mFooter_mc;
        private Action mStartCallback;
        private Action mDeckCallback;
        private Action mSeasonReportCallback;
        private Action mRankingButtonCallback;
        private const float TOTALIZATION_MESSAGE_MARGIN_TOP = 120f;

        public ClassMatchTopView(
            float paddingTop,
            Rect contentRect,
            ImmutableClassMatchInfoModel classMatchInfo,
            ImmutableBonusListModel activeBonusList,
            Action startCallback,
            Action deckCallback,
            Action seasonReportCallback,
            Action rankingButtonCallback
        ) {
            mPaddingTop     		= paddingTop;
            mContentRect     	= contentRect;
            // The asset is laid out for a width of 1024, so a 768-wide content area gives a scale
            // of 0.75.
            mResizedScale     	= mContentRect.width / 1024f;
            mClassMatchInfo     = classMatchInfo;
            mActiveBonusList    = activeBonusList;
            mStartCallback      = startCallback;
            mDeckCallback       = deckCallback;
            mSeasonReportCallback = seasonReportCallback;
            mRankingButtonCallback = rankingButtonCallback;
            // Order matters: AddChildren decides whether a footer exists, Layout scales the asset,
            // and AddScrollView then measures the scaled asset and the footer height.
            AddChildren();
            Layout();
            AddScrollView();
            APIClock.Instance.RegisterTickEvent(OnTick);
        }
        
        public override void Destroy() {
            APIClock.Instance.UnregisterTickEvent(OnTick);
            // Which plates exist depends on the branch AddChildren took, hence the null checks;
            // the scroll view is always created.
            if (mInfoPlateView_mc != null) { mInfoPlateView_mc.Destroy();   }
            if (mClassMatchDailyBattleInfoPlate != null) { mClassMatchDailyBattleInfoPlate.Destroy(); }
            if (mClassMatchStockPlate != null) { mClassMatchStockPlate.Destroy();   }
            if (mFooter_mc != null) { mFooter_mc.Destroy(); }
            mScrollView_mc.Destroy();
            base.Destroy();
        }

        public void UpdateRequiredStamina(int newStamina)
        {
            // In the totalization layout there is no footer, so stamina updates are ignored.
            if (mFooter_mc == null) { return; }
            mFooter_mc.UpdateStamina(newStamina);
            mFooter_mc.UpdateStaminaZeroBalloon();
        }

        protected override void Layout() {
            base.Layout();
            Scale(mAsset_mc, mResizedScale);
        }

        private bool IsTotalizationDisplay
        {
            // Only meaningful after AddChildren, because a missing footer is how the totalization
            // layout is recognised.
            get
            {
            	return (mFooter_mc == null);
            }
        }
        
        private void AddChildren() {
        	bool isTotalization = mClassMatchInfo.Status.SeasonReport.IsTotalization(APIClock.Instance.Now);
        	
            if (isTotalization)
            {
            	AddTotalizationView();
            }
            else
            {
        		AddTopView();
            }
        }
        
        private void AddTopView()
        {
            MovieClip classMatchTopView = LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH, "ClassMatchTopView");
            AddAsset(classMatchTopView);
            
            AddClassMatchInfoPlate();
            AddDailyBattleInfoPlate();
            AddStockPlate();
            AddSeasonReportButton(AsMovieClip(mAsset_mc, "SeasonReportButton"));
            
            AddFooter();
        }

        private void AddTotalizationView()
        {
            MovieClip classMatchTotalizationView = LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH, "ClassMatchTotalizationView");
            AddAsset(classMatchTotalizationView);
            
            AddClassMatchInfoPlate();
            AddTotalizationMessage();
        }

        private void AddTotalizationMessage()
        {
            MovieClip footer = AsMovieClip(mAsset_mc, "footer_mc");
            // Places the message block below the info plate, which AddTotalizationView adds first;
            // at scale 0.75 the gap is 90.
            footer.y = mInfoPlateView_mc.y + mInfoPlateView_mc.height + TOTALIZATION_MESSAGE_MARGIN_TOP * mResizedScale;
            AddSeasonReportButton(AsMovieClip(footer, "SeasonReportButton"));
        }

        private void AddFooter() {
            // The required stamina is computed from the match's stamina cost and the active
            // bonuses before the footer is created.
            int requireStamina = BonusHelper.GetRequiredStamina(mClassMatchInfo.ClassMatchStamina, mActiveBonusList);
            
            mFooter_mc = new BattleStartFooterView(DeckType.CLASS_MATCH, mDeckCallback, mStartCallback);
            addChild(mFooter_mc);
            UpdateRequiredStamina(requireStamina);
            
            if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.CLASSMATCH))
            {
                mFooter_mc.ShowLiliaIcon();
            }
        }

        private void AddScrollView() {
            float width          = mContentRect.width;
            // The footer sits outside the scroll view, so its height is subtracted from the
            // visible area when it exists.
            float height         = mContentRect.height - (IsTotalizationDisplay ? 0 : mFooter_mc.BaseHeight);
            // A padding of 0 means none was given and falls back to 6 scaled, about 4.5 at scale
            // 0.75.
            float paddingTop     = mPaddingTop != 0 ? mPaddingTop : 6f * mResizedScale;
            mScrollView_mc          = new ScrollView(width, height, paddingTop, 0, 0);
            
            mScrollView_mc.AddItem(mAsset_mc);
            float contentSize_w = width;
            // Adds a bottom margin after the scaled asset: 120 in the totalization layout and 20
            // otherwise, both multiplied by the scale.
            float contentSize_h = mAsset_mc.height + (IsTotalizationDisplay ? TOTALIZATION_MESSAGE_MARGIN_TOP : 20f ) * mResizedScale;
            mScrollView_mc.ContentSize = new Vector2(contentSize_w, contentSize_h);
            mScrollView_mc.ScrollBarHidden = true;
            
            // Inserting at index 0 keeps the scroll view behind the footer.
            addChildAt(mScrollView_mc, 0);
            mScrollView_mc.x     = mContentRect.x;
            mScrollView_mc.y     = mContentRect.y;
        }
        
        private void AddClassMatchInfoPlate() {
			mInfoPlateView_mc = ClassMatchInfoPlateViewBase.Create(
				mClassMatchInfo.Status,
				mRankingButtonCallback	
			);
			mAsset_mc.addChild(mInfoPlateView_mc);
        }

        private void AddDailyBattleInfoPlate() {
            MovieClip dailyBattleInfoPlate = AsMovieClip(mAsset_mc, "DailyBattleInfoPlate");
            mClassMatchDailyBattleInfoPlate = new ClassMatchDailyBattleInfoPlate(dailyBattleInfoPlate, mClassMatchInfo);
            mAsset_mc.addChild(mClassMatchDailyBattleInfoPlate);
        }
        
        private void AddStockPlate() {
            MovieClip stockPlate = AsMovieClip(mAsset_mc, "StockPlate");
            mClassMatchStockPlate = new ClassMatchStockPlate(stockPlate, mClassMatchInfo.StockReward);
            mAsset_mc.addChild(mClassMatchStockPlate);
        }

        private void AddSeasonReportButton(MovieClip target) {
			UIShiftDownButton.Create(
				target,
				(sender) => {
					// The callback may be null, so the button press is checked before invoking it.
					if (mSeasonReportCallback != null) mSeasonReportCallback();
				}
			);
    	}
    	
    	private void OnTick (System.Object sender, APIClockEventArgs args)
    	{
			// A null bonus list counts as no half stamina bonus, so the first tick unregisters at
			// once.
			bool isHalfStaminaBonus = (mActiveBonusList != null) ? mActiveBonusList.ExistHalfStaminaBonusNow() : false;
    		if (!isHalfStaminaBonus)
    		{
    			// Unregistering here makes the refresh happen at most once, on the first tick with
    			// no half stamina bonus active.
    			APIClock.Instance.UnregisterTickEvent(OnTick);
    			int requireStamina = BonusHelper.GetRequiredStamina(mClassMatchInfo.ClassMatchStamina, mActiveBonusList);
            	UpdateRequiredStamina(requireStamina);
    		}
    	}
    }
}
