/*
 * A shop status whose purchase sale list can be replaced wholesale after parsing.
 */
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public class MutableShopStatusModel : ImmutableShopStatusModel
	{
		public MutableShopStatusModel (JSONNode node) : base(node) {}

		public void ChangePurchaseSaleList(ImmutablePurchaseSaleListModel newSaleList){
			PurchaseSaleList = newSaleList;
		}
	}
}
