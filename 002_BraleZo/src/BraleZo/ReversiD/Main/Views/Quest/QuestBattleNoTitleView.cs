/*
 * Builds a one-row label from MAIN_NUMBERS clips: the heaven or hell mark, a separator clip and
 * the area number. Only when a positive stage number is given, a stage mark and its number follow
 * to the right. Each piece is placed at the widths of the pieces before it plus MARGIN_X.
 * Positions are fixed once in the constructor, and Layout adds nothing.
 */
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Quest
{
	/// <summary>
	/// [○－△] 形式のエリア/ステージ番号のみのタイトル
	/// </summary>
	public class QuestBattleNoTitleView : AppDisplayObjectContainer
	{
		private const int MARGIN_X = 12;

		private Env mEnv;
		private int mAreaNo;
		private int mStageNo;

		private MovieClip mAreaLabel_mc;
		private MovieClip mStageLabel_mc;

		public QuestBattleNoTitleView(Env env, int areaNo, int stageNo = 0)
		{
			mEnv = env;
			mAreaNo = areaNo;
			mStageNo = stageNo;
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
		}

		private void AddChildren()
		{
			AddAreaLabel();
			AddStageLabel();
		}

		private void AddAreaLabel()
		{
			mAreaLabel_mc = new MovieClip();

			var heavenOrHell = CreateEnvLabel();
			var hyphen = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_NUMBERS, "Area");
			var number = new BitmapText(BitmapTextType.BATTLE_NO, TextAlignment.Left, TextBaseline.MIDDLE);
			number.Text = mAreaNo.ToString();

			mAreaLabel_mc.addChild(heavenOrHell);
			mAreaLabel_mc.addChild(hyphen);
			mAreaLabel_mc.addChild(number);

			// Example: an env mark 100 wide and a separator 40 wide put the separator at x 112 and
			// the number at x 164.
			hyphen.x = heavenOrHell.width + MARGIN_X;
			number.x = hyphen.x + hyphen.width + MARGIN_X;
			// The number uses a MIDDLE baseline, so it is set at half the separator's height.
			number.y = hyphen.height * 0.5f;

			addChild(mAreaLabel_mc);
		}

		private void AddStageLabel()
		{
			// The default stageNo of 0, or any negative value, leaves mStageLabel_mc null and
			// shows the area part alone.
			if (mStageNo <= 0) return;

			mStageLabel_mc = new MovieClip();

			var label = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_NUMBERS, "Stage");
			var number = new BitmapText(BitmapTextType.BATTLE_NO, TextAlignment.Left, TextBaseline.MIDDLE);
			number.Text = mStageNo.ToString();

			mStageLabel_mc.addChild(label);
			mStageLabel_mc.addChild(number);

			number.x = label.width + MARGIN_X;
			number.y = label.height * 0.5f;

			// This reads the area label's width, so AddAreaLabel must run first.
			mStageLabel_mc.x = mAreaLabel_mc.width + MARGIN_X;

			addChild(mStageLabel_mc);
		}

		private MovieClip CreateEnvLabel()
		{
			MovieClip mc = null;

			switch (mEnv)
			{
				case Env.HEAVEN:
					mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_NUMBERS, "Heaven");
					break;

				case Env.HELL:
					mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_NUMBERS, "Hell");
					break;

				// Any Env other than HEAVEN or HELL logs an error, and the method returns null.
				default:
					Debug.LogError("Invalid env. The env is not supported.");
					break;
			}

			return mc;
		}
	}
}
