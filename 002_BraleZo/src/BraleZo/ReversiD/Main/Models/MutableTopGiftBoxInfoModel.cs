/*
 * Gift box info whose badge count and new flag can be changed after parsing through protected
 * setters.
 */
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public class MutableTopGiftBoxInfoModel :ImmutableTopGiftBoxInfoModel
	{
		public MutableTopGiftBoxInfoModel(JSONNode node) : base(node) {}

		public void ChangeBadge(int newCount){
			Badge = newCount;
		}

		public void ChangeNew(bool isNew) {
			IsNew = isNew;
		}
	}
}
