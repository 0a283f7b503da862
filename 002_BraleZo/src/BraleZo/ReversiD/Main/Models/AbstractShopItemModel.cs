/*
 * Holds the shared state of a shop item: goods id, price, time window and remaining count, filled
 * by subclasses through ParseReverseCoinInfo. Parsing stores every entry under "sale" in mSaleList
 * and caches in mSaleInfo the first one whose window contains the clock's current time. While that
 * cache is set, the Current* properties report the sale's goods id, price and end time instead of
 * the regular ones. UpdateSaleInfo refreshes the cache from the list, and the IsSale* properties
 * compare the cache with a fresh scan to show whether a sale opened or closed since the last
 * refresh.
 */
using System.Collections.Generic;

using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	public abstract class AbstractShopItemModel : AppModel, IShopItem
	{
		protected AbstractShopItemModel() {
		}
		// IShopItemのプロパティ
		public string Name { get; protected set; }		// チャットバリエーション名など違う情報を入れる場所はサブクラスによって異なる
		public int GoodsId { get; private set; }
		public int Price {get; private set;}
		public double FromTime { get; protected set; }
		public double ToTime { get; protected set; }
		public int RemainCount { get; protected set; }	// アイテム等売り切れ数量や、バトル抽選券等の使用可能回数

		// AbstractReverseCoinShopItemModel固有のプロパティ
		public int NeedClassPoint { get; protected set; }
		public ClassMatchId NeedClassId { get; protected set; }
		public string NeedClassName { get; protected set; }
		/// <summary>
		/// True only when NeedClassId is neither NONE nor BR_3; either of those two values counts
		/// as no class restriction.
		/// </summary>
		public bool ExistClassRestricted { get { return NeedClassId != ClassMatchId.NONE && NeedClassId != ClassMatchId.BR_3; } }

		public int CurrentGoodsId {
			get{
				if (mSaleInfo != null) {
					return mSaleInfo.GoodsId;
				} else {
					return GoodsId;
				}
			}
		}
		public int CurrentPrice {
			get{
				if (mSaleInfo != null) {
					return mSaleInfo.SalePrice;
				} else {
					return Price;
				}
			}
		}
		public double CurrentToTime {
			get{
				if (mSaleInfo != null) {
					return mSaleInfo.ToTime;
				} else {
					return ToTime;
				}
			}
		}
		/// <summary>
		/// True when a sale is cached but its window no longer contains the current time, so the
		/// cache is stale until UpdateSaleInfo runs again.
		/// </summary>
		public bool IsSaleCloseFromOpenState {
			get{
				return mSaleInfo != null && !CheckIsSale(APIClock.Instance.Now, mSaleInfo);
			}
		}
		/// <summary>
		/// True when nothing is cached but some entry in mSaleList is open right now.
		/// </summary>
		public bool IsSaleOpenFromCloseState {
			get{
				return mSaleInfo == null && this.IsSaleNow;
			}
		}
		public bool IsSaleState {
			get{
				return mSaleInfo != null ;
			}
		}

		public bool IsSaleNow{
			// Checks the clock each call; false when mSaleList is unset, which happens when goods_id
			// parsed as zero.
			get{ return GetLatestSaleModel () != null;}
		}
		public virtual bool Purchasable(double unixtime) {
			return DateTimeUtils.IsDuration (unixtime, FromTime, ToTime);
		}

		public virtual void Purchased(){
			DecreaseRemainCount ();
		}

		private List<ImmutableShopSaleModel> mSaleList;
		private ImmutableShopSaleModel mSaleInfo;
		public void UpdateSaleInfo(){
			mSaleInfo = GetLatestSaleModel ();
		}

		public override string ToString () {
			return string.Format("[AbstractReverseCoinShopItemModel: Name={0}, GoodsId={1}, Price={2}, FromTime={3}({4}), ToTime={5}({6}), RemainCount={7}]", Name, GoodsId, Price, FromTime, DateTimeUtils.FormatFromUnixTime(FromTime), ToTime, DateTimeUtils.FormatFromUnixTime(ToTime), RemainCount);
		}



		#region private helper
		// 自分自身をデクリメントする関数
		// 無限（）
		protected int DecreaseRemainCount() {
			// -1 is returned untouched as the unlimited value; any other value is decremented in
			// place and the new value returned, e.g. 3 becomes 2.
			return (RemainCount == -1) ? RemainCount : --RemainCount;
		}

		// JSONからParseする「くだり」共通項目
		// ゲーム内ショップでリバーコインを使用して買い物をしたときに見る
		protected void ParseReverseCoinInfo(JSONNode node) {
			GoodsId = ParseJSONValue<int>(node, "goods_id", 0);
			// goods_id だけ取れない場合はどこかおかしいので解析を打ち切る
			if (GoodsId == 0) {
				return;
			}
			FromTime = ParseJSONValue<double>(node, "from_time", 0);
			ToTime = ParseJSONValue<double>(node, "to_time", -1);
			Price = ParseJSONValue<int>(node, "price", 0);
			RemainCount = ParseJSONValue<int>(node, "remain_count", -1);
			mSaleList = new List<ImmutableShopSaleModel> ();
			if (ValidateJSONValue (node, "sale")) {
				var saleList = node ["sale"].AsArray;
				for (int i = 0; i < saleList.Count; ++i) {
					var saleModel = new ImmutableShopSaleModel (saleList [i]);
					mSaleList.Add (saleModel);
					// When several sales are open at parse time, only the first in array order is
					// cached; later matches are only added to the list.
					if (mSaleInfo == null && CheckIsSale(APIClock.Instance.Now, saleModel)) {
						mSaleInfo = saleModel;
					}
				}
			}
		}

		bool CheckIsSale(double time,ImmutableShopSaleModel saleModel){
			return DateTimeUtils.IsDuration (time, saleModel.FromTime, saleModel.ToTime);
		}
		private ImmutableShopSaleModel GetLatestSaleModel(){
			if (mSaleList == null) {
				return null;
			}
			// Scans in array order and returns the first open sale, the same choice the parse
			// makes, or null when none is open.
			for (int i = 0; i < mSaleList.Count; i++) {
				if (CheckIsSale (APIClock.Instance.Now, mSaleList [i])) {
					return mSaleList [i];
				}
			}
			return null;
		}
		#endregion
	}
}
