/*
 * Shows the player's result after the battle term: the base header and detail area plus a single
 * overall reward panel at the top of mDetail_mc. SetTotal forwards to that panel with its third
 * flag set to true, so the constructor must have built the panel first.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	/// <summary>
	/// 結果報酬ビュー
	/// </summary>
	public class BWMatchYourResultViewResultTerm : AbstractBWMatchYourResultView
	{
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
		public BWMatchYourResultViewResultTerm(MovieClip asset_mc, BWMatchTeam team, string teamName)
			: base(asset_mc, team, teamName)
		{
			// SetTotal uses mTotalRewards_mc without a null check, so the panel must be built
			// here.
			AddChildren(team, teamName);
		}

		/// <summary>
		/// ビューの破棄
		/// </summary>
		public override void Destroy()
		{
            if (mTotalRewards_mc != null)
            {
                mTotalRewards_mc.Destroy();
                // Detached from mDetail_mc before base.Destroy runs.
                mDetail_mc.removeChild(mTotalRewards_mc);
                mTotalRewards_mc = null;
            }

			base.Destroy();
		}

		public void SetTotal(int winCount, List<int> needWinCounts)
		{
            // The third flag is true here, where the battle-term view passes false for the same
            // call.
            mTotalRewards_mc.SetTotal(winCount, needWinCounts, true);
		}

		/// <summary>
		/// 子要素の追加
		/// </summary>
		/// <param name="team">チーム</param>
		/// <param name="teamName">チーム名</param>
		protected override void AddChildren(BWMatchTeam team, string teamName)
		{
			// The base call runs first so mDetail_mc exists before the panel is built on it.
			base.AddChildren(team, teamName);

			//--- 総合報酬
			mTotalRewards_mc = new BWMatchYourResultViewRewards(mDetail_mc);
			mDetail_mc.addChild(mTotalRewards_mc);
			// With only one panel, it sits at the top of the detail area at y 2.
			mTotalRewards_mc.y = 2;
		}
	}
}
