/*
 * Holds a chat action type string and an integer weight, both set only by the constructor; the NPC
 * chat actions fill their ChatActionList with these objects.
 */
using BraleZo.ReversiD.Battles.Models;

namespace BraleZo.ReversiD.Chat
{
	public class ChatActionTypeDataObject
	{
		public ChatActionTypeDataObject(
			string type,
			int weight
		){
			ChatActionType = type;
			Weight = weight;
		}
		
		
		//表示するセリフ種類
		public string ChatActionType { get; private set; }
		
		//NPCのコマで優先する。強さ
		public int Weight { get; private set; }
		
		
		
		public override string ToString ()
		{
			return string.Format ("[NPCChat.ChatActionTypeDataObject: ChatActionType={0}, Weight={1}]", ChatActionType, Weight);
		}
		
	}
}
