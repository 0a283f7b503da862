/*
 * Builds the cup-mode battle result breakdown on top of the bonus result effect. BuildResult runs
 * the base Build, then adds four containers to detailView: win, win streak, opponent rank
 * difference and total. Their rank numbers sit at y 20, 160, 300 and 500. Every container starts
 * at alpha 0 and is revealed later. ShowDiffContainer needs BuildResult to have run first, because
 * rankDiffContainer and its number display are only created there.
 */
namespace BraleZo.ReversiD.Views
{
	public class CupBonusResultStageEffect : BonusResultStageEffect
	{
		protected pumpkin.display.DisplayObjectContainer rankDiffContainer;
		protected BitmapFontDisplay rankDiffNumberDisplay;

		public CupBonusResultStageEffect(BraleZo.ReversiD.Common.BattleResult result)
			: base(result)
		{
		}

		public DetailView BuildResult(BraleZo.ReversiD.Common.BattleResult result)
		{
			// The base Build runs before the container methods, which add their children to
			// detailView.
			Build(result);
			CreateWinBonusContainer();
			CreateContinuousWinBonusContainer();
			CreateDiffBonusContainer();
			CreateTotalBonusContainer();
			return detailView;
		}

		protected virtual void CreateWinBonusContainer()
		{
			winContainer = new pumpkin.display.DisplayObjectContainer();
			winContainer.alpha = 0f;
			global::pumpkin.display.DisplayObjectContainer winRank = BuildRank(out winBonusNumberDisplay, BraleZo.ReversiD.Common.Align.RIGHT, 0.6f, 1f);
			winContainer.addChild(winRank);
			winRank.x = 320f;
			winRank.y = 20f;
			global::pumpkin.display.MovieClip resultChar = Asset.getChildByName<pumpkin.display.MovieClip>("resultChar");
			// Frame 1 of the character clip is used for a win and frame 2 for any other result.
			resultChar.gotoAndStop(((Result != BraleZo.ReversiD.Common.BattleResult.WIN) ? 2 : 1));
			winContainer.addChild(resultChar);
			detailView.addChild(winContainer);
		}

		protected void CreateContinuousWinBonusContainer()
		{
			continuousWinContainer = new pumpkin.display.DisplayObjectContainer();
			continuousWinContainer.alpha = 0f;
			global::pumpkin.display.DisplayObjectContainer streakRank = BuildRank(out continuousWinBonusNumberDisplay, BraleZo.ReversiD.Common.Align.RIGHT, 0.6f, 1f);
			continuousWinContainer.addChild(streakRank);
			streakRank.x = 320f;
			streakRank.y = 160f;
			global::pumpkin.display.MovieClip streakChara = Asset.getChildByName<pumpkin.display.MovieClip>("streakChara");
			// The streak character is optional; without it the container still holds the streak
			// rank number.
			if (streakChara != null)
			{
				ContinuousWin(BraleZo.ReversiD.Bridge.MainBattleBridge.ContinuousWinCount(), continuousWinContainer, streakChara, 0.5f, 1f);
			}
			detailView.addChild(continuousWinContainer);
		}

		protected void CreateTotalBonusContainer()
		{
			totalBonusContainer = new pumpkin.display.DisplayObjectContainer();
			totalBonusContainer.alpha = 0f;
			global::pumpkin.display.DisplayObjectContainer totalRank = BuildRank(out totalBonusNumberDisplay, BraleZo.ReversiD.Common.Align.RIGHT, 0.8f, 1f);
			totalBonusContainer.addChild(totalRank);
			totalRank.x = 300f;
			totalRank.y = 500f;
			detailView.addChild(totalBonusContainer);
		}

		protected void CreateDiffBonusContainer()
		{
			rankDiffContainer = new pumpkin.display.DisplayObjectContainer();
			rankDiffContainer.alpha = 0f;
			global::pumpkin.display.MovieClip opponentLabel = Asset.getChildByName<pumpkin.display.MovieClip>("opponentLabel");
			rankDiffContainer.addChild(opponentLabel);
			global::pumpkin.display.DisplayObjectContainer diffRank = BuildRank(out rankDiffNumberDisplay, BraleZo.ReversiD.Common.Align.RIGHT, 0.6f, 1f);
			diffRank.x = 320f;
			diffRank.y = 300f;
			rankDiffContainer.addChild(diffRank);
			// The opponent's ranking is placed 39 units below the diff rank number's y of 300.
			global::pumpkin.display.DisplayObject opponentRank = OpponentRankBonus(BraleZo.ReversiD.Bridge.MainBattleBridge.OpponentRanking(), BraleZo.ReversiD.Common.Align.RIGHT, 0.5f, 1f);
			rankDiffContainer.addChild(opponentRank);
			opponentRank.y = 339f;
			detailView.addChild(rankDiffContainer);
		}

		/// <summary>
		/// Fades the diff container in with easeOutBack over 0.3s. UpdatePoint on the diff number
		/// runs in parallel, so both start at the same time.
		/// </summary>
		public System.Collections.IEnumerator ShowDiffContainer(int bonus)
		{
			return BraleZo.ReversiD.Utils.Routine2.Parallel(new System.Collections.IEnumerator[]
			{
				BraleZo.ReversiD.Utils.Tween.Create(0f, 1f, 0.3f, 0f, BraleZo.ReversiD.Utils.Easing.easeOutBack).OnStart((System.Action)delegate
				{
					rankDiffContainer.visible = true;
				}).OnUpdate((System.Action<float>)delegate(float v)
				{
					rankDiffContainer.alpha = v;
				}).ToRoutine(),
				UpdatePoint(rankDiffNumberDisplay, bonus)
			});
		}

		protected global::pumpkin.display.DisplayObject OpponentRankBonus(int value, BraleZo.ReversiD.Common.Align align = BraleZo.ReversiD.Common.Align.LEFT, float scale = 1f, float letterSpace = 1f)
		{
			global::BraleZo.ReversiD.Views.BitmapFontDisplay rankDisplay = BitmapFontDisplay.Create(BraleZo.ReversiD.Assets.LinkageSWF.MAIN_NUMBERS, BraleZo.ReversiD.Common.NumberStyle.ORANGE100i, align, letterSpace);
			// A ranking of zero is shown as a dash instead of a number.
			rankDisplay.String = ((value != 0) ? value.ToString() : "-");
			global::BraleZo.ReversiD.Views.BitmapFontDisplay rankLabel = BitmapFontDisplay.Create(BraleZo.ReversiD.Assets.LinkageSWF.MAIN_NUMBERS, BraleZo.ReversiD.Common.NumberStyle.ORANGE100i, BraleZo.ReversiD.Common.Align.LEFT, 1f);
			// The label text is the enum member name in lower case, attached to the number and
			// offset 10 right and 2 down.
			rankLabel.String = BraleZo.ReversiD.Common.NumberDisplayLabel.RANKING.ToString().ToLower();
			rankDisplay.AddLabel(rankLabel);
			rankLabel.x = 10f;
			rankLabel.y += 2f;
			// The same scale is applied to both axes.
			scale = (rankDisplay.scaleX = (rankDisplay.scaleY = scale));
			int digit = BraleZo.ReversiD.Utils.MathUtils.GetDigit(value);
			// Moves the number right by 30 per digit from a base of -160, so a three-digit rank
			// gives x = -160 + 90 = -70.
			rankDisplay.x = -160 + digit * 30;
			return rankDisplay;
		}
	}
}
