/*
 * Defines NPC chat action ID1, with NORMAL priority and NextTurnCount timing, offering g01 and g03
 * at weight 1 each. It applies only after the player has sent g01, g02 or g03, while this action
 * is not yet in the NPC history and no finished NPC entry has one of those types.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;
using UniLinq;

using BraleZo.ReversiD.Chat.NPC;

namespace BraleZo.ReversiD.Chat
{
	public class ID01_Reply2HelloA : NPCChatAction
	{
		public ID01_Reply2HelloA()
		{
			this.ChatActionList = new List<ChatActionTypeDataObject> ()
			{
				new ChatActionTypeDataObject("g01", 1),
				new ChatActionTypeDataObject("g03", 1),
			};
		}

		public override BraleZo.ReversiD.Chat.NPC.NPCActionID ActionID
		{
			get
			{
				return NPCActionID.ID1;
			}
		}

		public override ChatActionPriority Priority
		{
			get
			{
				return ChatActionPriority.NORMAL;
			}
		}
		
		public override ExecuteTiming Timing
		{
			get
			{
				return ExecuteTiming.NextTurnCount;
			}
		}
		
		public override bool CheckConditions 
		(
			IChatProxy npcChat,
			GameMaster gameMaster,
			ModelVisitor modelVisitor
		)
		{
			// For example, a player g02 with an empty NPC history passes; once a finished NPC
			// entry has type g03, this fails even if another action made that entry.
			bool conditions = base.CheckConditions(npcChat, gameMaster, modelVisitor)
				&& !npcChat.NPCChatHistory.Any(x =>
					                              x.NPCAction == this
					                              || (x.Done && HasChatActionType (x.ChatActionType, "g01", "g02", "g03"))
				                              )
				&& npcChat.PlayerChatHistory.Any(x =>
					HasChatActionType (x.ChatActionType, "g01", "g02", "g03")
				);
			return conditions;
		}
		
		public override string ToString ()
		{
			return string.Format ("{0} Type: Reply2HelloA: ActionID={1}, Priority={2}]", 
			                      base.ToString(), ActionID, Priority);
		}
	}
}
