/*
 * Gives callers the shared campaign proxy, initialized from JSON, or null when no JSON is given.
 */
using SimpleJSON;

namespace BraleZo.ReversiD.Campaign
{
	/// <summary>
	/// キャンペーン情報管理プロキシファクトリ
	/// </summary>
	public class CampaignProxyFactory
	{
		public CampaignProxyFactory ()
		{
		}

		/// <summary>
		/// プロキシを作成し、データをもとに初期化する
		/// </summary>
		/// <returns>The create.</returns>
		/// <param name="campaign">Json.</param>
		public static CampaignProxy Create (JSONNode campaign)
		{
			// A null node returns null without creating or touching the shared proxy.
			if (campaign == null) {
				return null;
			}
			var campaignProxy = CampaignProxy.GetInstance ();
			campaignProxy.Initialize (campaign);

			return campaignProxy;
		}
	}
}
