/*
 * Carries the result of a reverse coin shop purchase, reading the distributed rewards from the
 * whole response node.
 */
using SimpleJSON;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableReverseCoinShopBuyResultModel : AppModel
	{
		public ImmutableReverseCoinShopBuyResultModel(JSONNode node)
		{
			Parse(node);
		}

		public ImmutableDistRewardsModel DistRewards {
			get;
			private set;
		}

		private void Parse(JSONNode node)
		{
			DistRewards = new ImmutableDistRewardsModel(node);
		}
	}
}
