/*
 * Parses the Lilia progress status. When the node carries a message, it also builds a reward from
 * that message and the status; otherwise LiliaReward stays null.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableLiliaProgressModel : AppModel
	{
		public ImmutableLiliaProgressModel(JSONNode node)
		{
			Parse(node);
		}

		public string LiliaStatus { get; private set; }

		public ImmutableLiliaRewardModel LiliaReward { get; private set; }

		public override string ToString()
		{
			return string.Format("[ImmutableLiliaProgressModel: LiliaStatus={0}, LiliaReward={1}]",
				LiliaStatus, LiliaReward);
		}

		void Parse(JSONNode node)
		{
			LiliaStatus = ParseJSONValue<string>(node, "lilia_status", null);

			if (ValidateJSONValue(node, "message"))
			{
				LiliaReward = ImmutableLiliaRewardModel.CreateWithMessage(LiliaStatus, node["message"]);
			}
		}
	}
}
