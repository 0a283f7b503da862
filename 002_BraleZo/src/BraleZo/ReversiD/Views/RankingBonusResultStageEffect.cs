/*
 * Builds the ranking-bonus variant of the class-match bonus result. It runs the inherited Build,
 * then hides the difference bonus, opponent label, streak bonus and streak character. It raises
 * the point label and underbar by 140 and adds a win container and a total container of rank
 * numbers to the detail view it returns. Both containers start at alpha 0, so they stay invisible
 * until something else fades them in.
 */
using pumpkin.display;
using pumpkin.events;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Presentations;

namespace BraleZo.ReversiD.Views {
	public class RankingBonusResultStageEffect : ClassMatchBonusResultStageEffect {

		public RankingBonusResultStageEffect(BattleResult result) : base(result) {}

		public override DetailView BuildResult(BattleResult result) {
			this.Build(result);

			// 不要なアセットを消す
			Asset.getChildByName<MovieClip>("diffBonus").visible = false;
			Asset.getChildByName<MovieClip>("opponentLabel").visible = false;
			Asset.getChildByName<MovieClip>("continuousWinBonus").visible = false;
			Asset.getChildByName<MovieClip>("streakChara").visible = false;

			// 位置調整
			MovieClip getPointLabel = Asset.getChildByName<MovieClip>("getPointLabel");
			// Raised by the same 140 as the underbar below, keeping the two in the same relative
			// position.
			getPointLabel.y -= 140;

			MovieClip underbar = Asset.getChildByName<MovieClip>("underbar");
			underbar.y -= 140;

			this.CreateWinBonusContainer();
			this.CreateTotalBonusContainer();

			return this.detailView;
		}

		protected override void CreateWinBonusContainer () {
			winContainer = new DisplayObjectContainer();
			winContainer.alpha = 0.0f;

			DisplayObjectContainer numContainer = BuildRank(out winBonusNumberDisplay, Align.RIGHT, 0.6f, 1.0f);
			winContainer.addChild(numContainer);
			// This number sits at (320, 20) inside the win container; the total number sits lower
			// at (300, 360) and is drawn larger, at 0.8 against 0.6.
			numContainer.x = 320.0f;
			numContainer.y = 20.0f;

			MovieClip winChar = Asset.getChildByName<MovieClip>("resultChar");
			// Frame 1 is shown for a win and frame 2 for every other result, draws included.
			winChar.gotoAndStop(this.Result == BattleResult.WIN ? 1 : 2);

			winContainer.addChild(winChar);

			this.detailView.addChild(winContainer);
		}

		protected override void CreateTotalBonusContainer () {
			totalBonusContainer = new DisplayObjectContainer();
			totalBonusContainer.alpha = 0.0f;
			
			DisplayObjectContainer numContainer = BuildRank(out totalBonusNumberDisplay, Align.RIGHT, 0.8f, 1.0f);
			totalBonusContainer.addChild(numContainer);
			numContainer.x = 300.0f;
			numContainer.y = 360.0f;

			this.detailView.addChild(totalBonusContainer);
		}
	}
}
