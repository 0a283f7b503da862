/*
 * Heaven stage title. Its only own behavior is choosing the QuestStageViewHeavenTitle clip from
 * the QUEST library, and Destroy and Layout just call the base.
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
	/// 天国 の タイトル（ [0-x] のView
	/// </summary>
	public class QuestStageViewTitleHeaven : AbstractQuestStageViewTitle
	{
		public QuestStageViewTitleHeaven(ImmutableBattleAreaModel area)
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
		}

		protected override MovieClip CreateAsset()
		{
			return LinkageSWF.CreateMovieClip(LinkageSWF.QUEST, "QuestStageViewHeavenTitle");
		}
	}
}
