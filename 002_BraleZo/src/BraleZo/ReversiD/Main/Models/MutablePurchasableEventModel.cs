/*
 * Purchasable event that tracks its own open window after it is bought. Purchased lowers the stock
 * and sets CloseTime to the APIClock time plus Duration minutes.
 */
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Models
{
	public class MutablePurchasableEventModel : ImmutablePurchasableEventModel
	{
		public MutablePurchasableEventModel(SimpleJSON.JSONNode node)
			: base(node)
		{
		}

		public string TitleForAlert {
			get {
				return string.Format("{0} 開催期間{1}分", AreaName, Duration);
			}
		}

		public override void Purchased()
		{
			base.Purchased();
			// Converts minutes to milliseconds: a Duration of 30 adds 30 × 60 × 1000 = 1800000.
			CloseTime = APIClock.Instance.Now + Duration * 60 * 1000;
		}

		/// <summary>
		/// 購入したアイテムがまだ有効かを取る
		/// true の場合は、有効、false の場合は無効
		/// </summary>
		public bool IsPurchasedAndValid()
		{
			return CloseTime > APIClock.Instance.Now;
		}

		public bool IsNotPurchasedAndOutOfSchedule()
		{
			// True when the close time has passed and the event cannot be bought at the current
			// time.
			return CloseTime < APIClock.Instance.Now && Purchasable(APIClock.Instance.Now) == false;
		}

		public override bool Purchasable(double unixtime)
		{
			return base.Purchasable(unixtime) && 0 != RemainCount;
		}

		public override string ToString()
		{
			return string.Format("[MutablePurchasableEventModel: TitleForAlert={0}, {1}]", TitleForAlert, base.ToString());
		}
	}
}
