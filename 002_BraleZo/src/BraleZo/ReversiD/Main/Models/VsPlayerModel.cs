using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using System;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// ＰｖＰ戦モデル
	/// </summary>
	public class VsPlayerModel : VsModel
	{
		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="node">JSONNode</param>
		public VsPlayerModel (JSONNode node) : base (node)
		{
		}

		/// <summary>
		/// クラスマッチモデル
		/// </summary>
		/// <value>The class match info.</value>
		public ImmutableClassMatchInfoModel ClassMatchInfo { get; private set; }

		/// <summary>
		/// PvP勝利報酬3回分受け取ったか
		/// </summary>
		/// <value><c>true</c> if this instance is PvP incentive finished; otherwise, <c>false</c>.</value>
		public bool IsPvPIncentiveFinished { get; private set; }

		/// <summary>
		/// PvP報酬件3回分受け取ったらメインメッセージエリアに表示される文章
		/// </summary>
		/// <value>The PN p incentive message.</value>
		public string PvPIncentiveMessage { get; private set; }

		/// <summary>
		/// メインメッセージエリアへ表示するキャンペーンのメッセージリストを返す
		/// ※【注】キャンペーンに依存するのであまり良くない。
		/// </summary>
		/// <returns>The p N p campaign message list.</returns>
		public List<string> GetPvPCampaignMessageList ()
		{
			List<IBanner> pvpCampaignList = this.GetPvPCampaignBannerList ();
			List<string> result = new List<string> ();
			// The messages follow the same order as the banners, each taken from the banner's
			// Description.
			pvpCampaignList.ForEach (
				(banner) => {
					result.Add (banner.Description);
				}
			);
			return result;
		}

		/// <summary>
		/// PvP（対戦）画面上で表示するバナーリストを返す。
		/// </summary>
		/// <returns>The PvP campaign list.</returns>
		public List<IBanner> GetPvPCampaignBannerList ()
		{
			List<IBanner> campaignList = new List<IBanner> ();
			// 練習バトルのキャンペーンが最優先で必ず表示される（期間中に受け取っていなければ）
			if (!this.IsPvPIncentiveFinished) {
				BannerModel bannerModel = new BannerModel ();
				bannerModel.ButtonEnabled = true;
				bannerModel.Type = BannerType.PVP_INCENTIVE_CAMPAIGN;
				bannerModel.BannerUrl = StaticData.Instance.TrainingMatchIncentiveBannerURL;
				bannerModel.WebUrl = StaticData.Instance.TrainingMatchIncentiveURL;
				bannerModel.Description = this.PvPIncentiveMessage;
				campaignList.Add (bannerModel);
			}

			// ネットカフェキャンペーン
			ImmutableNetCafeCampaignModel netCafeCampaign = this.NetCafeCampaignList.GetUsableCampaign ();
			if (netCafeCampaign != null) {
				campaignList.Add (netCafeCampaign.GetBannerModel ());
			}

			// オセロニアＰｖＰキャンペーン
			ImmutableOthellonianPvPCampaignModel othellonianInviteFriendCampaignn = this.OthellonianPvPCampaignList.GetUsableCampaign ();
			if (othellonianInviteFriendCampaignn != null) {
				campaignList.Add (othellonianInviteFriendCampaignn.GetBannerModel ());
			}

			return campaignList;
		}

		/// <summary>
		/// ＰｖＰ報酬3回分受け取った日時
		/// </summary>
		/// <value>The PN p incentive finished time.</value>
		private double PvPIncentiveFinishedTime { get; set; }

		/// <summary>
		/// ネットカフェコラボキャンペーンモデル
		/// </summary>
		/// <value>The net cafe campaign list.</value>
		private ImmutableNetCafeCampaignListModel NetCafeCampaignList { get; set; }

		/// <summary>
		/// オセロニアによるＰｖＰ時報酬増量キャンペーン
		/// </summary>
		/// <value>The othellonian PvP campaign list.</value>
		private ImmutableOthellonianPvPCampaignListModel OthellonianPvPCampaignList { get; set; }

		/// <summary>
		/// 解釈
		/// </summary>
		/// <param name="node">JSONNode</param>
		protected override void Parse (JSONNode node)
		{
			base.Parse (node);

			// イベントエリア
			this.mAllEventList = new MutableBattleAreaListModel (BattleAreaType.EVENT, (node != null) ? node : null);

			// クラスマッチ情報
			this.ClassMatchInfo = new ImmutableClassMatchInfoModel (APIClock.Instance.Now, (node != null) ? node ["class_match"] : null);

			// ネットカフェキャンペーンモデル
			this.NetCafeCampaignList = new ImmutableNetCafeCampaignListModel ((node != null) ? node ["netcafe_cp"] : null);

			// オセロニアＰｖＰキャンペーン
			this.OthellonianPvPCampaignList = new ImmutableOthellonianPvPCampaignListModel ((node != null) ? node ["othellonian_pvp_cp"] : null);

			// ＰｖＰ報酬3回分受け取ったか
			this.PvPIncentiveFinishedTime = ParseJSONValue<double> (node, "pvp_incentive_finished_time", 0);
			// サーバタイム0を未受け取りとして判定
			this.IsPvPIncentiveFinished = (this.PvPIncentiveFinishedTime > 0);

			// 練習バトルキャンペーンメッセージ
			this.PvPIncentiveMessage = "<font color=#52e16d>『練習バトル』</font>プレイで<font color=#52e16d>『星のかけら』</font><font color=#ffff00>最大140個</font>プレゼント中!";
		}
	}
}
