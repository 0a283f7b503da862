/*
 * An event whose purchase decrements RemainCount and moves CloseTime to the clock plus Duration
 * times 60 times 1000. Purchasability also requires a RemainCount other than zero, so -1 stays
 * purchasable.
 */
using System;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public class MutableShopItemEventModel : ImmutableShopItemEventModel
	{
		public string TitleForAlert{
			get{
				return String.Format("{0} 開催期間{1}分",AreaName ,Duration);
			}
		}

		public MutableShopItemEventModel(JSONNode node) : base (node){
		}

		public override void Purchased(){
			base.Purchased ();
			// 持っているイベントの終了時間を再設定する
			CloseTime = APIClock.Instance.Now + Duration * 60 * 1000;
		}
		public bool IsPurchasedAndValid(){
			return CloseTime > APIClock.Instance.Now;
		}
		public bool IsNotPurchasedAndOutOfSchedule(){
			// True only when CloseTime is before the clock and the event cannot be bought, e.g. a
			// never-bought event with close time -1 whose window has ended.
			return CloseTime < APIClock.Instance.Now && !Purchasable(APIClock.Instance.Now);
		}

		public override bool Purchasable(double unixtime) {
			return base.Purchasable (unixtime) && RemainCount != 0;
		}

		public override string ToString ()
		{
			return string.Format ("[MutablePurchasableEventModel: TitleForAlert={0}, {1}]", TitleForAlert, base.ToString ());
		}
	}
}
