/*
 * Hell stage-list plate built from the QuestStageViewHellPlate clip. After the base layout it
 * opens just below the profile header and the nav bar. It closes to -mBaseHeight, a full base
 * height above the top edge. It also bottom-aligns mBase_mc, scales the back button's offset by
 * the base's vertical scale, and adds the shadow clip into the base.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;
using UnityEngine;
using TouchScript.Gestures;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Quest
{
	/// <summary>
	/// 地獄 の ステージ一覧
	/// </summary>
	public class QuestStageViewPlateHell : AbstractQuestStageViewPlate
	{
		public QuestStageViewPlateHell(ImmutableBattleAreaModel area, Action<ImmutableBattleStageModel> selectStageCallback, Action closeCallback)
			: base(area, selectStageCallback, closeCallback)
		{
		}

		protected override void Layout()
		{
			base.Layout();

			mOpenY   = LayoutUtils.PROFILE_HEADER_H + LayoutUtils.NAV_BAR_H;
			mCloseY  = -mBaseHeight;

			// 下に基準を置く
			mBase_mc.y = mBaseHeight - mBase_mc.height;

			mBack_btn.y = mBack_btn.y * mBase_mc.scaleY;

			var shadowMC = AsMovieClip(mAsset_mc, "shadow_mc");
			// Adding shadow_mc to mBase_mc places it in the base's coordinate space.
			mBase_mc.addChild(shadowMC);
		}

		protected override MovieClip CreateAsset()
		{
			return LinkageSWF.CreateMovieClip(LinkageSWF.QUEST, "QuestStageViewHellPlate");
		}
	}
}
