/*
 * Defines NPC chat action ID2, with NORMAL priority and the base class timing, offering g01 and
 * g03 at weight 1 each. It applies on turn 1 or 2 when no NPC history entry has type g01, g02 or
 * g03, whatever the player has sent.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;
using UniLinq;

using BraleZo.ReversiD.Chat.NPC;

namespace BraleZo.ReversiD.Chat
{
	public class ID02_Reply2HelloB : NPCChatAction
	{
		public ID02_Reply2HelloB()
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
				return NPCActionID.ID2;
			}
		}

		public override ChatActionPriority Priority
		{
			get
			{
				return ChatActionPriority.NORMAL;
			}
		}
		
		public override bool CheckConditions 
		(
			IChatProxy npcChat,
			GameMaster gameMaster,
			ModelVisitor modelVisitor
		) 
		{
			// Unlike ID01, this history check ignores Done, so an unfinished entry of those types
			// also blocks it; from turn 3 on it never applies.
			bool conditions = base.CheckConditions(npcChat, gameMaster, modelVisitor)
				&& (gameMaster.TurnCount == 1 || gameMaster.TurnCount == 2)
				&& !npcChat.NPCChatHistory.Any(x =>
					HasChatActionType (x.ChatActionType, "g01", "g02", "g03")
				);
			return conditions;
		}
		
		public override string ToString ()
		{
			return string.Format ("{0} Type: Reply2HelloB: ActionID={1}, Priority={2}]", 
			                      base.ToString(), ActionID, Priority);
		}

	}
}
