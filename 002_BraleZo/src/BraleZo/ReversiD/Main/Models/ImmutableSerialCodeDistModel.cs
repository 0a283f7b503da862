/*
 * Holds the response to a serial code entry: a message from dist_message (empty when absent) and
 * distributed rewards read from the same node.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableSerialCodeDistModel : AppModel
	{
		public ImmutableSerialCodeDistModel(JSONNode node)
		{
			Parse(node);
		}

		public string Message {
			get;
			private set;
		}

		public ImmutableDistRewardsModel DistRewards {
			get;
			private set;
		}

		private void Parse(JSONNode node)
		{
			Message = ParseJSONValue(node, "dist_message", string.Empty);
			DistRewards = new ImmutableDistRewardsModel(node);
		}
	}
}
