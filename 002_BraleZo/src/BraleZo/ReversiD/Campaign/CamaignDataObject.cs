using System.Text.RegularExpressions;
using SimpleJSON;

namespace BraleZo.ReversiD.Campaign
{
	/// <summary>
	/// キャンペーン情報データ
	/// </summary>
	public class CamaignDataObject
	{

		/// <summary>
		/// キャンペーン種別
		/// </summary>
		/// <value>The type of the campaign.</value>
		public string CampaignType { get; private set; }

		/// <summary>
		/// キャンペーンタイトル
		/// </summary>
		/// <value>The campaign title.</value>
		public string CampaignTitle { get; private set; }

		/// <summary>
		/// キャンペーンテキスト
		/// </summary>
		/// <value>The campaign text.</value>
		public string CampaignText { get; private set; }

		/// <summary>
		/// キャンペーンサブテキスト
		/// </summary>
		/// <value>The campaign sub text.</value>
		public string CampaignSubText { get; private set; }

		/// <summary>
		/// キャンペーン報酬ポイント
		/// </summary>
		/// <value>The campaign point.</value>
		public int CampaignPoint { get; private set; }

		/// <summary>
		/// キャンペーン報酬ポイント検証用
		/// </summary>
		/// <value>The campaign point.</value>
		public int CampaignMaxPoint { get; private set; }

		/// <summary>
		/// 生データ
		/// </summary>
		/// <value>The raw json node.</value>
		public JSONNode RawJsonNode { get; private set; }

		/// <summary>
		/// 最後のキャンペーンデータか
		/// </summary>
		/// <value><c>true</c> if this instance is last data; otherwise, <c>false</c>.</value>
		public bool IsLastData { get; private set; }

		/// <summary>
		/// リリアキャンペーンか
		/// </summary>
		/// <value><c>true</c> if this instance is lilia campaign; otherwise, <c>false</c>.</value>
		public bool IsLilliaCampaign {
			get {
				// Only the prefix is matched, so "lilia_12abc" also counts as a Lillia campaign;
				// an empty type never matches.
				var pattern = new Regex (@"^lilia_[0-9]+");
				return pattern.IsMatch (CampaignType);
			}
		}

        #region methods
        /// <summary>
        /// 最後のキャンペーンデータのフラグを設定する
        /// </summary>
        /// <param name="flg">If set to <c>true</c> flg.</param>
        public void SetLastFlag(bool flg) {
            this.IsLastData = flg;
        }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="json">JSON.</param>
		public CamaignDataObject(JSONNode json) {
			RawJsonNode = json;

			// A missing key becomes an empty string, or 0 for numbers, so the properties are never
			// null.
			CampaignType = json ["type"] != null ? json ["type"].Value : string.Empty;
			CampaignTitle = json ["title"] != null ? json ["title"].Value : string.Empty;
			CampaignText = json ["text"] != null ? json ["text"].Value : string.Empty;
			CampaignSubText = json ["subtext"] != null ? json ["subtext"].Value : string.Empty;
			CampaignPoint = json ["point"] != null ? json ["point"].AsInt : 0;
			CampaignMaxPoint = json ["max_point"] != null ? json ["max_point"].AsInt : 0;
		}

		public override string ToString ()
		{
			return string.Format ("[CamaignDataObject: CampaignType={0}, CampaignTitle={1}, CampaignText={2}, CampaignSubText={3}, CampaignPoint={4}, CampaignMaxPoint={5}, IsLastData={6}, RawJsonNode={7}, IsLilliaCampaign={8}]", 
				CampaignType, CampaignTitle, CampaignText, CampaignSubText, CampaignPoint, CampaignMaxPoint, IsLastData, RawJsonNode, IsLilliaCampaign);
		}
		#endregion

	}
}
