/*
 * Builds the result screen for player-versus-player battles on top of ResultView, using the
 * battle-clear clip as its asset, and shows the back button only after the base result sequence
 * ends.
 */
using pumpkin.display;
using System.Collections;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Views
{
	public class PvPResultView : ResultView
	{
		protected MovieClip touchEvent;
		protected MovieClip _touchEventArea;

		public PvPResultView (MovieClip asset, DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering)
			: base (asset, opponentView, result, rewardRegistry, isRecovering)
		{
		}
        
		public static IDisplay Create (DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering)
		{
			PvPResultView retval = new PvPResultView (LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_CLEAR, "cont"), opponentView, result, rewardRegistry, isRecovering);
      
			return retval;
		}
    
		public override IEnumerator Show ()
		{
			
			// Serial keeps the back button from appearing until every step of base.Show has
			// finished.
			return Routine2.Serial (new IEnumerator[] {
				base.Show(),
				ShowBackBtn()
			});
		}
		
		void LayoutContentTop (DisplayObject disp)
		{
			var p = base.globalToLocal (_globalContentTop + new Vector2 (0, _globalContentMargin));
			disp.x = p.x;
			disp.y = p.y;
			disp.scaleY = disp.scaleX = _contentScale;
		}
        
		protected override void SetNavigation ()
		{
			nav = MainBattleBridge.CreateNavigationBar ("対戦結果", PvPType.VS_FRIEND);
			// Dividing by fluidScale cancels the fluid scaling; a fluidScale of 2 gives the bar a
			// scale of 0.5.
			this.nav.scaleY = this.nav.scaleX = 1.0f / UniSWFUtils.fluidScale;
			this.header.addChildAt (this.nav, this.Asset.numChildren - 1);
			// Shifting left by half the scaled width centres the bar on the header origin; a bar
			// 640 wide lands at x = -320.
			this.nav.x = this.nav.width / 2 * -1;
		}
	}
}
