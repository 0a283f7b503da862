/*
 * Heaven stage-list plate built from the QuestStageViewHeavenPlate clip. After the base layout it
 * sets mOpenY so the plate's base ends at the top of the tab bar, and sets mCloseY to the bottom
 * edge of the stage. It then rescales the back button's offset.
 */
using System;
using pumpkin.display;
using pumpkin.tweener;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Quest
{
	/// <summary>
	/// 天国 の ステージ一覧
	/// </summary>
	public class QuestStageViewPlateHeaven : AbstractQuestStageViewPlate
	{
		public QuestStageViewPlateHeaven(ImmutableBattleAreaModel area, Action<ImmutableBattleStageModel> selectStageCallback, Action closeCallback)
			: base(area, selectStageCallback, closeCallback)
		{
		}

		protected override void Layout()
		{
			base.Layout();

			// 開く位置を 設定。
			// ストアと概ね同じ＝右下から出現してくるイメージ
			mOpenY = LayoutUtils.STAGE_H - LayoutUtils.TAB_BAR_H - mBaseHeight;
			// 閉じる位置もいつもと同じ
			mCloseY = LayoutUtils.STAGE_H;

			// Each Layout call multiplies the back button's y by its own horizontal scale again.
			// For example, y 20 at scaleX 1.5 becomes 30.
			mBack_btn.y *= mBack_btn.scaleX;
		}

		protected override MovieClip CreateAsset()
		{
			return LinkageSWF.CreateMovieClip(LinkageSWF.QUEST, "QuestStageViewHeavenPlate");
		}
	}
}
