/*
 * Wraps the response to buying an event with reverse coins; the whole JSON node goes to
 * ImmutableDistRewardsModel, so the parsed rewards are its only content.
 */
using SimpleJSON;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// リバーコインショップでイベントを購入した際の結果モデル
	/// </summary>
	public class ImmutableReverseCoinShopBuyEventResultModel : AppModel
	{
		/// <summary>
		/// 配布報酬（額縁、エモーションなど）
		/// </summary>
		/// <value>The dist rewards.</value>
		public ImmutableDistRewardsModel DistRewards { get; private set; }

		public ImmutableReverseCoinShopBuyEventResultModel(JSONNode node){
			Parse (node);
		}

		private void Parse(JSONNode node) {
			DistRewards = new ImmutableDistRewardsModel (node);
		}
	}
}
