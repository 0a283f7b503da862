/*
 * Heaven variant of the quest stage view. It passes the area and both callbacks to
 * AbstractQuestStageView unchanged. Its only own behavior is the two factory overrides, which
 * return the heaven title and the heaven plate built from the same area and callbacks. Destroy and
 * Layout just call the base.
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
	/// 天国 [0-x]？
	/// </summary>
	public class QuestStageViewHeaven : AbstractQuestStageView
	{
		public QuestStageViewHeaven(ImmutableBattleAreaModel area, Action<ImmutableBattleStageModel> selectStageCallback, Action closeCallback)
			: base(area, selectStageCallback, closeCallback)
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
		}

		protected override AbstractQuestStageViewTitle CreateTitle(ImmutableBattleAreaModel area)
		{
			return new QuestStageViewTitleHeaven(area);
		}

		protected override AbstractQuestStageViewPlate CreatePlate(ImmutableBattleAreaModel area, Action<ImmutableBattleStageModel> selectStageCallback, Action closeCallback)
		{
			return new QuestStageViewPlateHeaven(area, selectStageCallback, closeCallback);
		}
	}
}
