/*
 * Defines an NPC chat action, ID 2, that sends a greeting on fixed early turn counts, but only
 * while the NPC history has no G01–G03 entry. ChatAction picks G01, G02 or G03 from the weights 5,
 * 1 and 4.
 */
using System.Collections.Generic;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Utils;
using UniLinq;

namespace BraleZo.ReversiD.Chat
{
	public class Reply2HelloB : NPCChatAction
	{
		private List<ChatActionTypeDataObject> ChatActionList;

		public override int ActionID
		{
			get
			{
				return 2;
			}
		}

		public override ChatActionPriority Priority
		{
			get
			{
				return ChatActionPriority.NORMAL;
			}
		}

		public Reply2HelloB()
		{
			this.ChatActionList = new List<ChatActionTypeDataObject>
			{
				new ChatActionTypeDataObject(ChatActionType.G01, 5),
				new ChatActionTypeDataObject(ChatActionType.G02, 1),
				new ChatActionTypeDataObject(ChatActionType.G03, 4)
			};
		}

		public override ChatActionType ChatAction()
		{
			int[] array = (from x in this.ChatActionList
			select x.Weight).ToArray<int>();
			int randomIndex = MathUtils.GetRandomIndex(array);
			return this.ChatActionList[randomIndex].ChatActionType;
		}

		public override bool CheckConditions(NPCChatProxy npcChat, GameMaster gameMaster)
		{
			// The eligible turns are 2 and 4 when the player has the initiative, and 1 and 3
			// otherwise.
			bool flag = base.CheckConditions(npcChat, gameMaster) && ((gameMaster.HasPlayerInitiative && (gameMaster.TurnCount == 2 || gameMaster.TurnCount == 4)) || (!gameMaster.HasPlayerInitiative && (gameMaster.TurnCount == 1 || gameMaster.TurnCount == 3))) && !npcChat.NPCChatHistory.Any((NPCChatHistoryDataObject x) => x.ChatActionType == ChatActionType.G01 || x.ChatActionType == ChatActionType.G02 || x.ChatActionType == ChatActionType.G03);
			bool boolWithWeight = MathUtils.GetBoolWithWeight(0.5f);
			if (flag)
			{
				int turnCount = gameMaster.TurnCount;
				// Only the first eligible turn also needs the 0.5 draw. For example, with player
				// initiative, turn 2 depends on the draw, while turn 4 passes on flag alone.
				if (gameMaster.HasPlayerInitiative && turnCount == 2)
				{
					flag = (flag && boolWithWeight);
				}
				else if (!gameMaster.HasPlayerInitiative && turnCount == 1)
				{
					flag = (flag && boolWithWeight);
				}
			}
			return flag;
		}

		public override string ToString()
		{
			return string.Format("[Reply2HelloB]", new object[0]);
		}
	}
}
