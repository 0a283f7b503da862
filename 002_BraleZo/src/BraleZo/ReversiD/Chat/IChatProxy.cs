/*
 * Chat proxy contract that holds player and NPC chat history and a pool of NPC actions. It checks
 * conditions and finds an NPC action against a GameMaster.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;

namespace BraleZo.ReversiD.Chat {
	public interface IChatProxy {
		List<PlayerChatHistoryDataObject> PlayerChatHistory { get; }
		List<NPCChatHistoryDataObject> NPCChatHistory { get; }
		List<NPCActionValueObject> ActionPool { get; }

		void SetPlayerChatHistory (string actionType);
		 /// <summary>
		 /// The ModelVisitor argument is optional and defaults to null.
		 /// </summary>
		 void CheckCondition(GameMaster gameMaster,ModelVisitor modelVisitor = null);
		NPCChatHistoryDataObject FindAction(GameMaster gameMaster);
		void Dispose();
	}
}
