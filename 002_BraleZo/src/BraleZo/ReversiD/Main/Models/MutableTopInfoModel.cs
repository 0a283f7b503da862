/*
 * A top screen model that overrides both factory methods, so the base parse builds mutable mission
 * and gift box models. The new MissionInfo and GiftBoxInfo properties return those models through
 * an as cast. Rewards and messages can be cleared to null, and both flags can be changed.
 */
using SimpleJSON;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class MutableTopInfoModel : ImmutableTopInfoModel
	{
		public MutableTopInfoModel(JSONNode node) : base(node) { }

		public new MutableTopMissionInfoModel MissionInfo {
			get { return base.MissionInfo as MutableTopMissionInfoModel; }
		}

		public new MutableTopGiftBoxInfoModel GiftBoxInfo {
			get { return base.GiftBoxInfo as MutableTopGiftBoxInfoModel; }
		}

		public void ClearDistRewards() {
			DistRewards = null;
		}

		public void ClearResultMessageList() {
			ResultMessageList = null;
		}

		public void ChangeCupBgm(bool enabled){
			CupBgm = enabled;
		}

		public void ChangeExistsPvPCampaign(bool enabled){
			ExistsPvPCampaign = enabled;
		}

		protected override ImmutableTopMissionInfoModel CreateTopMission(JSONNode node){
			return new MutableTopMissionInfoModel(node);
		}

		protected override ImmutableTopGiftBoxInfoModel CreateTopGiftBox(JSONNode node){
			return new MutableTopGiftBoxInfoModel(node);
		}
	}
}
