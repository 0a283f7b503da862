/*
 * Result of buying an item in the reverse coin shop: the constructor passes the entire response
 * node to ImmutableDistRewardsModel and exposes the rewards parsed from it.
 */
using SimpleJSON;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// リバーコインショップで任意のアイテムを購入した際の結果モデル
	/// </summary>
	public class ImmutableShopBuyResultModel : AppModel
	{
		/// <summary>
		/// 配布報酬（額縁、エモーションなど）
		/// </summary>
		/// <value>The dist rewards.</value>
		public ImmutableDistRewardsModel DistRewards { get; private set; }

		public ImmutableShopBuyResultModel(JSONNode node){
			Parse (node);
		}

		private void Parse(JSONNode node) {
			DistRewards = new ImmutableDistRewardsModel (node);
		}
	}
}
