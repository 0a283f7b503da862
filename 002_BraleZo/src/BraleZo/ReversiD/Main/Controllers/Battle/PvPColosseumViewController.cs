/*
 * Controls the event detail screen for a colosseum battle area. Appear locks the main scene and
 * loads the mission SWF bundle. It then adds a banner header to the navigation bar and the
 * colosseum view below it, and unlocks the scene. Disappear and Destroy both remove the two views.
 * The play action from the colosseum view runs CheckCanPlayBattle, which shows the first alert
 * that applies or else moves on to the opponent search.
 */
using System;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Views.Battle;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
	public class PvPColosseumViewController : AbstractBattleStepViewController
	{
		//============================================================
		// Fields:
		//============================================================
		
		/// <summary>
		/// バナーヘッダー.
		/// </summary>
		EventBannerHeaderView mHeaderView_mc;
		
        /// <summary>
        /// Colosseum view.
        /// </summary>
		PvPColosseumView mColosseumView_mc;
		
		//============================================================
		// Constructor:
		//============================================================
		
		/// <summary>
		/// Initializes a new instance of the <see cref="PvPColosseumViewController"/> class.
		/// </summary>
		public PvPColosseumViewController(DisplayObjectContainer container, ImmutableBattleAreaModel area) : base(container)
		{
			this.Content = global::Content.PVP_MISSION;
			
			Title = "イベント詳細";
			this.mArea = area;
		}

		//============================================================
		// Public methods:
		//============================================================
		
		public override void Appear(bool animated, global::Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent);
		    
		    StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
		    base.Disappear(animated);

            RemoveHeaderView();
            RemovePvPColosseumView();
		}

	    public override void Destroy()
        {
	        RemoveHeaderView();
            RemovePvPColosseumView();
		    base.Destroy();
        }
	    
        /// <summary>
        /// Returning false keeps the profile header visible, and AddPvPColosseumView sets aside
        /// PROFILE_HEADER_H of height for it.
        /// </summary>
        public override bool ProfileHeaderHidden()
        {
			return false;
        }

		//============================================================
		// Privates:
		//============================================================
        
		/// <summary>
		/// 出現タスクを開始.
		/// </summary>
		private void StartAppearTask()
		{
            // The scene stays locked until the last step has added both views. The header must be
            // added first, because the colosseum layout reads its ShadowOffset.
            MainScene.Instance.Lock(true);
            var paths = new string[]
            {
	            "swf/main/mission.swf"
            };
            mAppearTask = Routine.Serial(
                LoadSwfBundles(paths),
                Routine.Func(() =>
                {
		            AddHeaderView();
                    AddPvPColosseumView();
                    MainScene.Instance.Unlock();
                })
            );
            UnityUtils.StartCoroutine(mAppearTask);
        }
		
		/// <summary>
		/// ヘッダーを追加.
		/// </summary>
		private void AddHeaderView()
		{
            // Removing first means a repeated appear replaces the header instead of stacking a
            // second one.
            RemoveHeaderView();
		    mHeaderView_mc = new EventBannerHeaderView(mArea);
		    this.NavigationController.NavigationBar.addChild(mHeaderView_mc);
		}
		
		/// <summary>
		/// コロシアムビューを追加.
		/// </summary>
		private void AddPvPColosseumView()
	    {
            RemovePvPColosseumView();
		    
            // The top space is the navigation bar height minus the header shadow, plus the profile
            // header. With a bar 100 high, a shadow of 10 and a profile header of 80, this gives
            // 170.
            var h = NavigationController.NavigationBar.height - mHeaderView_mc.ShadowOffset + LayoutUtils.PROFILE_HEADER_H;
		    var contentRect = LayoutUtils.CalculateContentRect(h, LayoutUtils.TAB_BAR_H);
		    // The just-before reward flag is read before the reset call, so the view gets the
		    // value as it stood when the screen opened.
		    var isClear = BattleHelper.DidGetRewardByColosseumJustBefore(mArea);
            BattleHelper.ResetBattleJustBefore();
		    
		    mColosseumView_mc = new PvPColosseumView(contentRect, isClear, mArea, new Action<ImmutableRewardModel>((ImmutableRewardModel reward) =>
			{
			     PresentModalCardDetailView(reward.Card.CopyAsMutableCardModel(), false);
			}), new Action(() =>
			{
			     CheckCanPlayBattle();
			}));
		    mView_mc.addChild(mColosseumView_mc);
	    }
	    
		/// <summary>
		/// ヘッダーを削除.
		/// </summary>
        private void RemoveHeaderView()
        {
            // Each remove checks for null and clears the field, so Disappear followed by Destroy
            // tears each view down only once.
            if (mHeaderView_mc != null)
            {
                mHeaderView_mc.Destroy();
		        // The header is detached through its own parent, which AddHeaderView sets to the
		        // navigation bar.
		        mHeaderView_mc.parent.removeChild(mHeaderView_mc);
                mHeaderView_mc = null;
            }
        }
        
        /// <summary>
		/// コロシアムビューを削除.
		/// </summary>
		private void RemovePvPColosseumView()
        {
            if (mColosseumView_mc != null)
            {
                mColosseumView_mc.Destroy();
			    mView_mc.removeChild(mColosseumView_mc);
                mColosseumView_mc = null;
            }
        }
        
        /// <summary>
        /// The checks run in order, and the first one that fails shows its alert and returns:
        /// already cleared, then event not in session, then too few class stars. For example, 2
        /// stars against a need of 3 shows the shortage alert.
        /// </summary>
        private void CheckCanPlayBattle()
        {
            if (mArea.IsCleared)
            {
                AlertsFactory.CreateAlreadyClearColosseum(CameraHelper.AlertLayer);
                return;
            }
            
            if (!mArea.IsEventInSession())
            {
                AlertsFactory.CreateDeactiveEvent(CameraHelper.AlertLayer, mArea.Name);
                return;
            }
            
            if (UserManager.Instance.User.ClassMatch.IncreaseStar < mArea.NeedClassStar)
            {
                AlertsFactory.CreateShortClassStar(CameraHelper.AlertLayer, mArea.NeedClassName, new Action<IAlert, int>((IAlert alert, int index) =>
                {
                    if (alert.IsSelectPositive)
                    {
                        // Choosing the positive option jumps to the class match top screen in the
                        // PvP battle tab.
                        MainSceneHelper.SelectTab(TabContent.PVP_BATTLE, global::Content.CLASS_MATCH_TOP);
                    }
                }));
                return;
            }

            CheckCanPlayBattle(mArea.Stamina, new Action<BattleDisableReason>((BattleDisableReason newReason) =>
			{
				// NONE starts the opponent search for this area with the CS type. Any other reason
				// goes to ConnectPvP.
				if (newReason == BattleDisableReason.NONE)
				{
					PvPReadyHelper.SearchPvPOpponent(PvPReadyType.CS, mArea);
				}
				else
				{
					ConnectPvP();
				}
			}));
        }
	}
}
