/*
 * An evolution item whose count can be overwritten after parsing, which
 * MutableEvolutionItemBoxListModel.Update does.
 */
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public class MutableEvolutionItemModel : ImmutableEvolutionItemModel
	{
		public MutableEvolutionItemModel(JSONNode jsonNode) :base (jsonNode)
		{
		}

		public void ChangeCount(int newCount){
			Count = newCount;
		}
	}
}
