/*
 * Defines an NPC chat action with ID 5 and weight 0.5 that offers G05 or G06. It qualifies when
 * UpdateBattleResult returns true, Battle.IsLose is set and a 0.5-weighted draw succeeds.
 */
using BraleZo.ReversiD;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Utils;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Chat
{
	public class FarewellWin : NPCChatAction
	{
		public override int ActionID
		{
			get
			{
				return 5;
			}
		}

		public override float Weight
		{
			get
			{
				return 0.5f;
			}
		}

		public override ChatActionPriority Priority
		{
			get
			{
				return ChatActionPriority.NORMAL;
			}
		}

		public FarewellWin()
		{
			this.ChatActionList = new List<ChatActionType>
			{
				ChatActionType.G05,
				ChatActionType.G06
			};
			this.FluctionTime = new FluctionTime(0f, 1f);
		}

		public override bool CheckConditions(NPCChatProxy npcChat, GameMaster gameMaster)
		{
			base.CheckConditions(npcChat, gameMaster);
			bool boolWithWeight = MathUtils.GetBoolWithWeight(this.Weight);
			// UpdateBattleResult is called on each check, before IsLose is read.
			return gameMaster.UpdateBattleResult() && gameMaster.Battle.IsLose && boolWithWeight;
		}

		public override string ToString()
		{
			return string.Format("[FarewellWin]", new object[0]);
		}
	}
}
