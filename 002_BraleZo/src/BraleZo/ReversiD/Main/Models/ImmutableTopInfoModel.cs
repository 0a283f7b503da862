/*
 * Holds the top screen data parsed from one response: mission and gift box blocks, banners, server
 * messages, distributed rewards and two flags. The mission and gift box blocks come from
 * overridable factory methods, and these run inside this constructor's Parse. That lets
 * MutableTopInfoModel substitute mutable versions before its own constructor body runs.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableTopInfoModel : AppModel
	{
		public ImmutableTopInfoModel(JSONNode node) {
			Parse(node);
		}

		// ミッション情報
		public ImmutableTopMissionInfoModel MissionInfo { get; private set; }

		// ギフトボックス情報
		public ImmutableTopGiftBoxInfoModel GiftBoxInfo { get; private set; }

		// サーバーから送られてくるメッセージ
		public ResultMessageListModel ResultMessageList { get; protected set; }

		// 配布報酬
		public ImmutableDistRewardsModel DistRewards { get; protected set; }

		public bool CupBgm { get; protected set; }

		// バナー
		private List<TopBannerModel> mBannerList;
		/// <summary>
		/// Filters the stored banners on every call, keeping those whose IsInSession accepts the
		/// given time, and returns them cast to ITopBanner as a new list.
		/// </summary>
		public List<ITopBanner> GetBannerList(double target) {
			return mBannerList.Where (banner => {
				return banner.IsInSession (target);
			}).Cast<ITopBanner>().ToList ();
		}

		public bool ExistsPvPCampaign { get; protected set; }

		// パース
		private void Parse(JSONNode node) {
			MissionInfo = CreateTopMission(node["mission"]);
			GiftBoxInfo = CreateTopGiftBox(node["gift_box"]);
			mBannerList = new List<TopBannerModel>();
			var bannerList = node ["bannerlist"];
			// If the node is null, mBannerList stays empty rather than null, so GetBannerList can
			// still run.
			if (bannerList != null) {
				for (int i = 0, size = bannerList.Count; i < size; i++) {
					var jsonNode = bannerList [i];
					var banner = new TopBannerModel (jsonNode);
					mBannerList.Add (banner);
				}
			}
			ResultMessageList = new ResultMessageListModel(node);
			DistRewards = new ImmutableDistRewardsModel(node);
			CupBgm = ParseJSONValue<bool>(node, "cup_bgm", false);
			ExistsPvPCampaign = ParseJSONValue<bool>(node, "exists_pvp_campaign", false);
		}

		protected virtual ImmutableTopMissionInfoModel CreateTopMission(JSONNode node) {
			return new ImmutableTopMissionInfoModel (node);
		}

		protected virtual ImmutableTopGiftBoxInfoModel CreateTopGiftBox(JSONNode node){
			return new ImmutableTopGiftBoxInfoModel (node);
		}
	}
}
