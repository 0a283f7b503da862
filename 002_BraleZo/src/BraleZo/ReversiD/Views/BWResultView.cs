/*
 * Shows the battle result screen for BW matches. It runs the base result sequence first. Only when
 * the bridge reports a reward, it then waits for a tap, hides the report button and opens the BW
 * reward dialog built from the PvP instance's BW JSON. It finishes by showing the back button.
 */
using System.Collections;
using System.Collections.Generic;

using pumpkin;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.text;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Views {
	public class BWResultView : ResultView, IColleague {

		public BWResultView (MovieClip asset, DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering)
			: base (asset, opponentView, result, rewardRegistry, isRecovering) {
		}

		public static new IDisplay Create (DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering) {
			BWResultView view = new BWResultView (LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "cont"), opponentView, result, rewardRegistry, isRecovering);
			return view;
		}

		public override IEnumerator Show () {
			return Routine2.Serial (
				base.Show (),
				// 報酬ダイアログ表示
				!MainBattleBridge.HasReward () ? Routine2.Empty () : Routine2.Serial (
					WaitTap (),
					HideReportBtn (),
					ShowBWRewardDialog ()
				),
				 ShowBackBtn ()
			);
		}

		protected override void SetNavigation ()
		{
			nav = MainBattleBridge.CreateNavigationBar ("対戦結果", PvPType.BW);
			// Dividing by fluidScale cancels the stage's fluid scaling for the navigation bar.
			nav.scaleY = nav.scaleX = 1f / UniSWFUtils.fluidScale;
			header.addChildAt (nav, this.Asset.numChildren - 1);
			// Moving left by half its width centres the bar on the header's origin.
			nav.x = nav.width / 2f * -1;
		}

		private IEnumerator ShowBWRewardDialog() {
			return MainBattleBridge.ShowBWMatchReward(PvP.Instance.BW_JSON);
		}
	}
}
