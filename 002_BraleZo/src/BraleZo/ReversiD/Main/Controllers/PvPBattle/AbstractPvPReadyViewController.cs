/*
 * Base for PvP preparation screens hosted by a PvPReadyNavigationController. ReadyType chooses the
 * navigation bar's subtitle, color and icon, and how a board id is picked. The Cancel, Close, Fail
 * and Timeout helpers forward the outcome to the navigation controller. Properties that reach
 * through the navigation controller return null when it is absent or of another type, and the
 * forwarding helpers log and do nothing in that case.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.text;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.PvP;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	/// <summary>
	/// PvP - 対戦準備
	/// </summary>
    public abstract class AbstractPvPReadyViewController : AppViewController
	{
		public AbstractPvPReadyViewController(DisplayObjectContainer container) : base(container)
		{
		}

		/// <summary>
		/// PvPReadyNavigationControllerを返す
		/// </summary>
		public PvPReadyNavigationController Controller
		{
			get
			{
				// The as cast yields null when the screen is hosted by a different navigation
				// controller type, which every accessor below must allow for.
				return NavigationController as PvPReadyNavigationController;
			}
		}

		/// <summary>
		/// PvPStatusTypeを返す
		/// </summary>
		public PvPReadyType ReadyType
        {
            get;
			// Subclasses set this, such as the connecting base in its constructor; it drives every
			// switch below.
			protected set;
        }

		/// <summary>
        /// PvPクラスを返す
        /// </summary>
        public PvPReady Ready
        {
            get
            {
                // Logs and returns null instead of throwing when there is no ready navigation
                // controller.
                if(Controller == null)
                {
                    Debug.LogError("Controller is null");
                    return null;
                }
                return Controller.Ready;
            }
        }

		/// <summary>
		/// 対戦エリアモデルを返す
		/// </summary>
        public BattleAreaModel TargetBattleArea
        {
            // Null when either the controller or its ReadyInfo is missing; GetBoaradId passes this
            // value to the random board lookup for event types.
            get { return Controller == null || Controller.ReadyInfo == null ? null : Controller.ReadyInfo.TargetBattleArea; }
        }
	
		
		/// <summary>
		/// AppViewControllerのライフサイクル.
		/// </summary>
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
		}
		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}
		public override void Destroy()
		{
			base.Destroy();
		}
		
		/// <summary>
        /// ナビゲーションバーのサブタイトルを返す
        /// </summary>
        public override String PreferredNavigationBarSubTitle()
		{
			String subTitle = String.Empty;
			// FD, FL, FN and QU share the practice subtitle, CM gets class match, and CS, CP and
			// BW share the event subtitle. SLEEPING deliberately gets an empty string, and any
			// other value logs an error and also returns empty.
			switch(ReadyType)
			{
				case PvPReadyType.FD:
				case PvPReadyType.FL:
				case PvPReadyType.FN:
				case PvPReadyType.QU:
					subTitle = "練習バトル";
					break;
				case PvPReadyType.CM:
					subTitle = "クラスマッチ";
					break;
				case PvPReadyType.CS:
				case PvPReadyType.CP:
				case PvPReadyType.BW:
					subTitle = "イベント";
					break;
				case PvPReadyType.SLEEPING:
					subTitle = String.Empty;
					break;
				default:
					UnityEngine.Debug.LogError(this + " > Invalid PvPType.\n");
					break;
			}
			return subTitle;
		}
		
		/// <summary>
		/// ナビゲーションバースタイルを返す
		/// </summary>
		public override NavigationBarStyle PreferredNavigationBarStyle()
		{
			NavigationBarStyle style = NavigationBarStyle.UNKNOWN;
			// The same groups map to GREEN, BLUE, PURPLE and BROWN; an unlisted type logs and
			// returns UNKNOWN.
			switch(ReadyType)
			{
				case PvPReadyType.FD:
				case PvPReadyType.FL:
				case PvPReadyType.FN:
				case PvPReadyType.QU:
					style = NavigationBarStyle.GREEN;
					break;
				case PvPReadyType.CM:
					style = NavigationBarStyle.BLUE;
					break;
				case PvPReadyType.CS:
				case PvPReadyType.CP:
				case PvPReadyType.BW:
					style = NavigationBarStyle.PURPLE;
					break;
				case PvPReadyType.SLEEPING:
					style = NavigationBarStyle.BROWN;
					break;
				default:
					Debug.LogError(this + " > Invalid PvPType.\n");
					break;
			}
			return style;
		}

		/// <summary>
		/// ナビゲーションバーの種別アイコンを返す
		/// </summary>
		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
		
			NavigationBarTitleIcon titleIcon = NavigationBarTitleIcon.UNKNOWN;
			// SLEEPING keeps UNKNOWN without logging, unlike unlisted types, which log an error.
			switch(ReadyType)
			{
				case PvPReadyType.FD:
				case PvPReadyType.FL:
				case PvPReadyType.FN:
				case PvPReadyType.QU:
					titleIcon = NavigationBarTitleIcon.PRACTICE;
					break;
				case PvPReadyType.CM:
					titleIcon = NavigationBarTitleIcon.CLASS_MATCH;
					break;
				case PvPReadyType.CS:
				case PvPReadyType.CP:
				case PvPReadyType.BW:
					titleIcon = NavigationBarTitleIcon.EVENT;
					break;
				case PvPReadyType.SLEEPING:
					break;
				default:
					Debug.LogError(this + " > Invalid PvPType.\n");
					break;
			}
			return titleIcon;
		}
		
		/// <summary>
        /// 招待画面待機状態へ移行する
        /// </summary>
        public void PushInvite(PvPReadyType readyType, ImmutablePvPBattleOpponentModel opponent)
        {
            // Uses NavigationController directly, so the push does not depend on the
            // PvPReadyNavigationController cast.
            PvPInviteViewController viewController = new PvPInviteViewController(mContainer_mc, readyType, opponent, 30);
		NavigationController.PushViewController(viewController);
        }
        
		/// <summary>
        /// 対戦ボードIDを返す
        /// </summary>
        protected String GetBoaradId()
        {
            // CM reads a fixed board id from ReadyInfo and, unlike the helpers below, assumes
            // Controller and ReadyInfo are non-null. CS, CP and BW pick a random board for
            // TargetBattleArea. QU and every other type use the overload without an area.
            switch(ReadyType)
            {
			case PvPReadyType.CM:
				return Controller.ReadyInfo.BoardId;
				
			case PvPReadyType.CS:
			case PvPReadyType.CP:
			case PvPReadyType.BW:
				return BattleBoardJSON.GetRandomPvPBoardId( TargetBattleArea );
			
			case PvPReadyType.QU:
			default:
				return BattleBoardJSON.GetRandomPvPBoardId();
            }
        }

		protected void CancelReady()
		{
			// Same guard as the other forwarding helpers: log and skip when the ready navigation
			// controller is missing.
			if(Controller == null)
			{
				UnityEngine.Debug.LogError("Controlelr is null");
				return;
			}
			Controller.CancelSearch();
		}

		protected void CloseReady(bool forcePlay = false)
		{
			if(Controller == null)
			{
				UnityEngine.Debug.LogError("Controlelr is null");
				return;
			}
			// forcePlay is passed through unchanged and defaults to false.
			Controller.CloseReady(forcePlay);
		}

		protected void FailReady(PvPFailureReason reason)
		{
			if(Controller == null)
			{
				UnityEngine.Debug.LogError("Controlelr is null");
				return;
			}
			Controller.FailReady(reason);
		}

		protected void TimeoutReady()
		{
			// A timeout is reported as a failure with reason TIMEOUT; the connecting view's
			// countdown ends up here.
			FailReady(PvPFailureReason.TIMEOUT);
		}

		protected void CancelInvite()
		{
			if(Controller == null)
			{
				UnityEngine.Debug.LogError("Controlelr is null");
				return;
			}
			// Forwards invite cancellation, which the navigation controller handles separately
			// from CancelSearch.
			Controller.CancelInvite();
		}
	}
}
