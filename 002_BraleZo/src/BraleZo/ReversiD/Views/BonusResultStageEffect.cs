/*
 * Base for a result cut-in that pops in a detail panel and reveals win, consecutive-win and total
 * bonus rows, each fading in while its number counts up. A subclass must call Build and assign the
 * three containers and number displays, for example through BuildRank, before the Show routines
 * run, because those routines dereference them. The Show methods return Routine2 enumerators for
 * the caller to sequence.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
	// リザルト カットイン。
	public class BonusResultStageEffect : DisplayObjectContainer
	{
		protected MovieClip Asset;
		protected DetailView detailView;

		protected BitmapFontDisplay winBonusNumberDisplay;
		protected BitmapFontDisplay continuousWinBonusNumberDisplay;
		protected BitmapFontDisplay totalBonusNumberDisplay;

		protected DisplayObjectContainer winContainer;
		protected DisplayObjectContainer continuousWinContainer;
		protected DisplayObjectContainer totalBonusContainer;

		protected BattleResult Result;

		private float VIEW_MAX_SCALE = 1.0f;

		public BonusResultStageEffect(BattleResult result)
		{
			// On tablets, the panel tops out at 0.75 after a loss or a win without reward, and
			// otherwise at 1. ShowResult tweens the scale up to this value.
			VIEW_MAX_SCALE = (UnityUtils.IsTablet && ((result == BattleResult.LOSE) || (result == BattleResult.WIN && !MainBattleBridge.HasReward())))? 0.75f : 1f;
		}

		protected void Build(BattleResult result)
		{
			Result = result;
			Asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "cup");
			detailView = new DetailView(Asset);
			detailView.visible = false;
			// The panel stays at scale 0 and hidden until ShowResult's tween starts.
			detailView.scaleX = detailView.scaleY = 0;
		}

		/// <summary>
		/// Creates a gold number starting at "0" with a "pt" label 10 units to its right. It wraps
		/// the number in a new container and hands the number back through the out parameter so the
		/// caller can animate it.
		/// </summary>
		protected DisplayObjectContainer BuildRank(out BitmapFontDisplay bitmapfontDisplayObject, Align align = Align.LEFT, float scale = 1f, float letterSpace = 1f)
		{
			var container = new DisplayObjectContainer();

			bitmapfontDisplayObject = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164, align, letterSpace);
			bitmapfontDisplayObject.String = "0";

			var labelPt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164, Align.LEFT, 1f);
			labelPt.String = "pt";
			bitmapfontDisplayObject.AddLabel(labelPt);
			labelPt.x = 10f;

			bitmapfontDisplayObject.scaleX = bitmapfontDisplayObject.scaleY = scale;

			container.addChild(bitmapfontDisplayObject);
			return container;
		}

		protected void ContinuousWin(int value, DisplayObjectContainer container, DisplayObjectContainer label, float scale = 1f, float letterSpace = 1f)
		{
			// Only a streak above 1 gets the orange number, placed at the label's top-left. The
			// label is pushed right by 5 + 30 × MathUtils.GetDigit(value), for example 65 if that
			// returns 2. A streak of 1 or less hides the label.
			if (value > 1)
			{
				var effectContainer = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.ORANGE100i, Align.LEFT, letterSpace);
				effectContainer.String = value.ToString();
				effectContainer.scaleX = effectContainer.scaleY = scale;
				effectContainer.x = label.x - label.srcWidth / 2;
				effectContainer.y = label.y - label.srcHeight / 2 - 4f; // 微調整
				var effectDigit = MathUtils.GetDigit(value);
				label.x = label.x + (5 + 30 * effectDigit); // aec上の数値は仮に5入れて 文字間隔も仮に30入れてる
				container.addChild(effectContainer);
				container.addChild(label);
			}
			else
			{
				label.visible = false;
			}
		}

		public IEnumerator ShowResult(PvPType type)
		{
			return Routine2.Serial(Tween.Create(0f, VIEW_MAX_SCALE, 0.4f, 0, Easing.easeOutBack).OnStart(() =>
				{
					if (type == PvPType.COLOSSEUM)
					{
						AudioManager.PlayAudioEvent("sfx_sys061_s");
					}
					else if (type == PvPType.CLASS_MATCH)
					{
						AudioManager.PlayAudioEvent("sfx_sys061_s");
					}
					else 
					{
						AudioManager.PlayAudioEvent("sfx_sys061_s");
					}
					
					detailView.visible = true;
				}).OnUpdate((v) =>
					{
						detailView.scaleX = detailView.scaleY = v;
					}).ToRoutine());
		}

		public IEnumerator ShowWinContainer(PvPType type)
		{
			// Only colosseum and class-match battles count up a win bonus; other types run just
			// the fade.
			return Routine2.Parallel(
					Tween.Create(0f, 1f, 0.3f, 0, Easing.easeOutBack).OnStart(() =>
						{
							winContainer.visible = true;
						}).OnUpdate((v) =>
							{
								winContainer.alpha = v;
							}).ToRoutine(),
					type == PvPType.COLOSSEUM ? UpdatePoint(winBonusNumberDisplay, MainBattleBridge.CupBattleBonus(Result)) :
					type == PvPType.CLASS_MATCH ? UpdatePoint(winBonusNumberDisplay, PvP.Instance.ClassMatchRegistProxy.ClassMatch.ClassMatchBattleBonus(Result)) :
					Routine2.Empty());
		}

		protected IEnumerator UpdatePoint(BitmapFontDisplay displayObject, int targetPoint)
		{
			if (displayObject == null)
			{
				yield break;
			}
			var number = 0;
			var targetDuration = 1f;
			var frameRate = 15f;

			// The step is targetPoint / 15, rounded, so the count takes about 15 yields. A target
			// of 100 gives step 7 and shows 0, 7, …, 98, then clamps to 100. A rounded step of 0
			// (target 5, say) becomes ±1 so the loop still advances.
			var countUp = (int)(Mathf.RoundToInt(targetPoint / frameRate) * targetDuration);
			if (countUp == 0)
			{
				countUp = targetPoint < 0 ? -1 : 1;
			}
			// Zero and negative targets take the second branch. For zero its loop never runs, and
			// only the final assignment shows 0.
			if (targetPoint > 0)
			{
				while (number < targetPoint)
				{
					displayObject.Num = number;
					number = number + countUp;

					if (targetPoint < number)
					{
						number = targetPoint;
					}
					yield return null;
				}
			}
			else
			{
				while (number > targetPoint)
				{
					displayObject.Num = number;
					number = number + countUp;

					if (targetPoint > number)
					{
						number = targetPoint;
					}
					yield return null;
				}
			}
			// The final assignment shows the exact target even when the loop clamped or never ran.
			displayObject.Num = targetPoint;
			yield return null;
		}

		public IEnumerator ShowContinuousWinContainer(int bonus)
		{
			return Routine2.Parallel(
				Tween.Create(0f, 1f, 0.3f, 0, Easing.easeOutBack).OnStart(() =>
					{
						continuousWinContainer.visible = true;
					}).OnUpdate((v) =>
						{
							continuousWinContainer.alpha = v;
						}).ToRoutine(),
				UpdatePoint(continuousWinBonusNumberDisplay, bonus));
		}

		public IEnumerator ShowTotalBonusContainer(int bonus)
		{
			return Routine2.Parallel(
				Tween.Create(0f, 1f, 0.3f, 0, Easing.easeOutBack).OnStart(() =>
					{
						totalBonusContainer.visible = true;
					}).OnUpdate((v) =>
						{
							totalBonusContainer.alpha = v;
						}).ToRoutine(),
				UpdatePoint(totalBonusNumberDisplay, bonus));
		}
	}
}
