/*
 * One NPC chat action: its ID, priority, waiting time and execute timing. It has a ChatAction call
 * that returns a string and a condition check against the chat proxy, the GameMaster and a
 * ModelVisitor.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Chat.NPC;

namespace BraleZo.ReversiD.Chat {
	public interface INPCAction {
		NPCActionID ActionID { get; }
		ChatActionPriority Priority { get; }
		float WaitingTime { get; }

		string ChatAction ();
		bool CheckConditions (IChatProxy npcChat,GameMaster gameMaster,ModelVisitor modelVisitor);
		ExecuteTiming Timing { get; }
		/// <summary>
		/// The stamp argument defaults to null.
		/// </summary>
		void UpdateActionList (EnemyStampVO stampVO = null);
	}
}
