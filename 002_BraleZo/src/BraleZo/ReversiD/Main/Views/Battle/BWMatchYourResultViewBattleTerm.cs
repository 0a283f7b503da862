/*
 * Shows the player's result during the battle term: the shared header and detail area from the
 * base view, plus two reward panels stacked in mDetail_mc, one for today and one for the overall
 * total. SetToday and SetTotal forward data to those panels, so both need the constructor to have
 * built them. Destroy removes the panels before the base class tears down the rest.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using System;
using BraleZo.ReversiD.Models;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	/// <summary>
	/// バトル期間中の結果
	/// </summary>
	public class BWMatchYourResultViewBattleTerm : AbstractBWMatchYourResultView
	{
		/// <summary>
		/// 今日の報酬
		/// </summary>
		private BWMatchYourResultViewRewards mTodayRewards_mc;

		/// <summary>
		/// 総合報酬
		/// </summary>
		private BWMatchYourResultViewRewards mTotalRewards_mc;

		/// <summary>
		/// コンストラクター
		/// </summary>
		/// <param name="asset_mc">アセット</param>
		/// <param name="team">チーム</param>
		/// <param name="teamName">チーム名</param>
		public BWMatchYourResultViewBattleTerm(MovieClip asset_mc, BWMatchTeam team, string teamName)
			: base(asset_mc, team, teamName)
		{
			// SetToday and SetTotal read the panels without null checks, so the panels must be
			// created here.
			AddChildren(team, teamName);
		}

		/// <summary>
		/// ビューの破棄
		/// </summary>
		public override void Destroy()
		{
			if (mTodayRewards_mc != null)
			{
				mTodayRewards_mc.Destroy();
				// Detached from mDetail_mc, which is the container it was added to.
				mDetail_mc.removeChild(mTodayRewards_mc);
				mTodayRewards_mc = null;
			}

            if (mTotalRewards_mc != null)
            {
                mTotalRewards_mc.Destroy();
                mDetail_mc.removeChild(mTotalRewards_mc);
                mTotalRewards_mc = null;
            }

			// Runs last so mDetail_mc still exists while the panels are detached.
			base.Destroy();
		}

		public void SetToday(int winCount, List<ImmutableRewardModel> rewards, Action<RewardThumbnail> callback = null)
		{
            // The optional callback is passed through to the panel as is; this view does not use
            // it.
            mTodayRewards_mc.SetToday(winCount, rewards, callback);
		}

		public void SetTotal(int winCount, List<int> needWinCounts)
		{
            // Passes false for the third flag, where the result-term view passes true for the same
            // call.
            mTotalRewards_mc.SetTotal(winCount, needWinCounts, false);
		}

		/// <summary>
		/// 子要素の追加
		/// </summary>
		/// <param name="team">チーム</param>
		/// <param name="teamName">チーム名</param>
		protected override void AddChildren(BWMatchTeam team, string teamName)
		{
			// The base call comes first because it provides mDetail_mc, which both panels are
			// built on and added to.
			base.AddChildren(team, teamName);

			//--- 今日の報酬
			mTodayRewards_mc = new BWMatchYourResultViewRewards(mDetail_mc);
			mDetail_mc.addChild(mTodayRewards_mc);
			// Today's panel sits at the top of the detail area, and the total panel sits 225 below
			// it at y 225.
			mTodayRewards_mc.y = 3;

			//--- 総合報酬
			mTotalRewards_mc = new BWMatchYourResultViewRewards(mDetail_mc);
			mDetail_mc.addChild(mTotalRewards_mc);
			mTotalRewards_mc.y = 225;
		}
	}
}
