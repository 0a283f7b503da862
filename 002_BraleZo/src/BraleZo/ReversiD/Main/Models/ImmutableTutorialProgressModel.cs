/*
 * Reads the tutorial progress status string from the tutorial_status key of the node once, at
 * construction.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// チュートリアル進行状況にアクセスするためのDTOモデル.
	/// </summary>
	public class ImmutableTutorialProgressModel : AppModel
	{
		public ImmutableTutorialProgressModel(JSONNode node)
		{
			TutorialStatus = ParseJSONValue<string>(node, "tutorial_status");
		}

		public string TutorialStatus { get; protected set; }
	}
}
