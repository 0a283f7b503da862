/*
 * Defines an NPC chat action, ID 1, that answers a player greeting once. It qualifies when the
 * base check passes, the NPC history holds neither this action nor any G01–G03 entry, the player
 * history holds a G01–G03 entry, and the opponent deck's HPPercent is above 0.7. ChatAction then
 * picks G01, G02 or G03 by weight.
 */
using System.Collections.Generic;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Utils;
using UniLinq;

namespace BraleZo.ReversiD.Chat
{
	public class Reply2HelloA : NPCChatAction
	{
		private List<ChatActionTypeDataObject> ChatActionList;

		public override int ActionID
		{
			get
			{
				return 1;
			}
		}

		public override ChatActionPriority Priority
		{
			get
			{
				return ChatActionPriority.NORMAL;
			}
		}

		public Reply2HelloA()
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
			// The weights 5, 1 and 4 keep list order, so the returned index maps straight back
			// into ChatActionList.
			int[] array = this.ChatActionList.Select((ChatActionTypeDataObject x) => x.Weight).ToArray<int>();
			int randomIndex = MathUtils.GetRandomIndex(array);
			return this.ChatActionList[randomIndex].ChatActionType;
		}

		public override bool CheckConditions(NPCChatProxy npcChat, GameMaster gameMaster)
		{
			return base.CheckConditions(npcChat, gameMaster) && !npcChat.NPCChatHistory.Any((NPCChatHistoryDataObject x) => x.NPCAction == this || x.ChatActionType == ChatActionType.G01 || x.ChatActionType == ChatActionType.G02 || x.ChatActionType == ChatActionType.G03) && npcChat.PlayerChatHistory.Any((PlayerChatHistoryDataObject x) => x.ChatActionType == ChatActionType.G01 || x.ChatActionType == ChatActionType.G02 || x.ChatActionType == ChatActionType.G03) && gameMaster.OpponentsDeck.HPPercent > 0.7f;
		}

		public override string ToString()
		{
			return string.Format("[Reply2HelloA]", new object[0]);
		}


	}
}
