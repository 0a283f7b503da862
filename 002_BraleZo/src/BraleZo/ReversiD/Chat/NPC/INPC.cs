/*
 * Asks an NPC to speak for an action ID and returns a bool result.
 */
namespace BraleZo.ReversiD.Chat.NPC {
	public interface INPC {
		bool Speak (NPCActionID id);
	}
}
