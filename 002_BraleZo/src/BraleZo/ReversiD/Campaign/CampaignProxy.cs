/*
 * Holds the campaign entries parsed from JSON in one shared, lazily created instance. Initialize
 * fills the list only while it is empty, and it marks the last entry with whether any entry has
 * both a point and a max point. Dispose drops the list and the instance, so the next GetInstance
 * starts empty.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;
using BraleZo.ReversiD.Campaign;

namespace BraleZo.ReversiD.Campaign
{
	/// <summary>
	/// キャンペーン情報管理プロキシ
	/// </summary>
	public class CampaignProxy : IDisposable, IProxy
	{
		#region instance
		/// <summary>
		/// Created on the first GetInstance call and cleared by Dispose.
		/// </summary>
		private static CampaignProxy _instance;
		private CampaignProxy() {
			CampaignList = new List<CamaignDataObject>();
		}

		/// <summary>
		/// シングルトン
		/// </summary>
		/// <returns>The instance.</returns>
		public static CampaignProxy GetInstance() {
			if(_instance == null) {
				_instance = new CampaignProxy();
			}
			return _instance;
		}
		#endregion instance

		public List<CamaignDataObject> CampaignList { get; private set; }

		/// <summary>
		/// データを元に初期化
		/// </summary>
		/// <param name="campaign">Json node.</param>
		public void Initialize (JSONNode campaign)
		{
			// Once the list holds entries, later calls return without change, so only the first
			// data is kept until Dispose.
			if (campaign == null || campaign.Childs == null || CampaignList.Count != 0) {
				return;
			}

			var isComplete = false;
			var lastIndex = campaign.Childs.Count() - 1;

			campaign.Childs.Select ((child, index) => new { JsonNode = child, Index = index })
				.ToList ()
				.ForEach (child => {

					var newData = new CamaignDataObject (child.JsonNode);

					// For example, with three entries where only the second has point 10 and
					// max_point 50, the third entry gets IsLastData true; with no such entry it
					// gets false.
					if (!isComplete && newData.CampaignPoint != 0 && newData.CampaignMaxPoint != 0) {
						isComplete = true;
					}

					if (child.Index == lastIndex) {
						newData.SetLastFlag (isComplete);
					}

					CampaignList.Add (newData);
				});
		}

		/// <summary>
		/// 保持データにタイプが含まれているか
		/// </summary>
		/// <returns><c>true</c>, if type was contained, <c>false</c> otherwise.</returns>
		/// <param name="type">Type.</param>
		public bool HasType (string type)
		{
			// Exact, case-sensitive comparison of type strings.
			return CampaignList.Any (x => x.CampaignType == type);
		}

		#region IDispose
		/// <summary>
		/// 後始末
		/// </summary>
		public void Dispose() {
			// After this the list is null on this object, and GetInstance creates a new proxy.
			this.CampaignList = null;
			CampaignProxy._instance = null;
		}

		#endregion
	}
}
