/*
 * Wraps a card sold for reverse coins. The same JSON node feeds the shared shop fields and an
 * ImmutableCardModel, whose Japanese name becomes the item Name.
 */
using SimpleJSON;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableReverseCoinCardModel : AbstractReverseCoinShopItemModel
	{

		public ImmutableReverseCoinCardModel(JSONNode node)
		{
			Parse(node);
		}

		/// <summary>
		/// 商品となるカード
		/// </summary>
		public ImmutableCardModel Card {
			get;
			private set;
		}

		public override string ToString()
		{
			return string.Format("[ImmutableReverseCoinCardModel: Card={0}, {1}]", Card, base.ToString());
		}

		public override bool Purchasable(double unixtime)
		{
			// Also needs stock: a RemainCount of 0 blocks purchase, while -1 passes.
			return base.Purchasable(unixtime) && 0 != RemainCount;
		}

		private void Parse(JSONNode node)
		{
			ParseReverseCoinInfo(node);
			Card = new ImmutableCardModel(node);
			Name = Card.Name_JP;
		}
	}
}
