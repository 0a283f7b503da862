/*
 * Hell stage title built from the QuestStageViewHellTitle clip. After the base layout it positions
 * itself so its title area ends at the top of the tab bar. It also places the indicator relative
 * to mLB_mc.
 */
using pumpkin.display;
using pumpkin.tweener;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Quest
{
	/// <summary>
	/// 地獄 の タイトル（ [1-x] のView
	/// </summary>
	public class QuestStageViewTitleHell : AbstractQuestStageViewTitle
	{
		public QuestStageViewTitleHell(ImmutableBattleAreaModel area)
			: base(area)
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();

			y = LayoutUtils.STAGE_H - LayoutUtils.TAB_BAR_H - mTitleAreaHeight;

			// 位置に違和感があるので直接移し替えてしまう。
			mIndicator_mc.y = mLB_mc.y + 14 * mIndicator_mc.scaleX;
		}

		protected override MovieClip CreateAsset()
		{
			return LinkageSWF.CreateMovieClip(LinkageSWF.QUEST, "QuestStageViewHellTitle");
		}
	}
}
