/*
 * Defines NPC chat action ID3, with NORMAL priority and NextTurnCount timing, offering five chat
 * types at weight 1 each. It applies once the opponent deck's HPPercent drops to 0.2 or below,
 * provided this action is not yet in the NPC history, so each history holds it at most once.
 */
using System;
using UniLinq;
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;


using BraleZo.ReversiD.Battles;
using BraleZo.ReversiD.Chat.NPC;

namespace BraleZo.ReversiD.Chat
{
	public class ID03_HPLessThan20Percent : NPCChatAction
	{
		public ID03_HPLessThan20Percent()
		{
			//“n01”, “n08”, “o03”, “o06”, & “n06
			this.ChatActionList = new List<ChatActionTypeDataObject> ()
			{
				new ChatActionTypeDataObject("n01", 1),
				new ChatActionTypeDataObject("n08", 1),
				new ChatActionTypeDataObject("o03", 1),
				new ChatActionTypeDataObject("o06", 1),
				new ChatActionTypeDataObject("n06", 1),
			};
		}

		public override BraleZo.ReversiD.Chat.NPC.NPCActionID ActionID
		{
			get
			{
				return NPCActionID.ID3;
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
			// The bound is inclusive: an HPPercent of 0.2 or 0.15 passes and 0.25 does not; any
			// history entry from this action blocks it, finished or not.
			bool conditions = base.CheckConditions(npcChat, gameMaster, modelVisitor)
				&& !npcChat.NPCChatHistory.Any(x =>
					x.NPCAction == this
				)
				&& gameMaster.OpponentsDeck.HPPercent <= 0.2f;
			return conditions;
		}
		
		public override string ToString ()
		{
			return string.Format ("{0} Type: HPLessThan20Percent: ActionID={1}, Priority={2}]", 
			                      base.ToString(), ActionID, Priority);
		}

	}
}
