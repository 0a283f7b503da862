/*
 * Shared base for items sold in the reverse coin shop; a derived constructor calls
 * ParseReverseCoinInfo to read goods id, time window, price, remaining count and a list of sales
 * from JSON. The first sale whose window contains the APIClock time is cached in mSaleInfo. The
 * Current properties report that sale's goods id, price and end time, or fall back to the item's
 * own values when nothing is cached. UpdateSaleInfo re-picks the cached sale, and the two
 * transition properties compare that cached sale with the present time. Purchasable checks the
 * item's own window and Purchased lowers the remaining count.
 */
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public abstract class AbstractReverseCoinShopItemModel : AppModel, IReverseCoinShopItemModel
	{
		/// <summary>
		/// アイテムの名前
		/// </summary>
		public string Name {
			get;
			protected set;
		}

		/// <summary>
		/// アイテムの商品ID
		/// </summary>
		public int GoodsId {
			get;
			private set;
		}

		/// <summary>
		/// 価格
		/// </summary>
		public int Price {
			get;
			private set;
		}

		/// <summary>
		/// 開始時間
		/// </summary>
		public double FromTime {
			get;
			protected set;
		}

		/// <summary>
		/// 終了時間
		/// </summary>
		public double ToTime {
			get;
			protected set;
		}

		/// <summary>
		/// 残りの枚数
		/// </summary>
		public int RemainCount {
			get;
			protected set;
		}

		/// <summary>
		/// 現在の商品ID
		/// </summary>
		public int CurrentGoodsId {
			get {
				if (mSaleInfo != null) {
					return mSaleInfo.GoodsId;
				} else {
					return GoodsId;
				}
			}
		}

		/// <summary>
		/// 現在値段
		/// </summary>
		public int CurrentPrice {
			get {
				if (mSaleInfo != null) {
					return mSaleInfo.SalePrice;
				} else {
					return Price;
				}
			}
		}

		/// <summary>
		/// 現在終了時間
		/// </summary>
		public double CurrentToTime {
			get {
				if (mSaleInfo != null) {
					return mSaleInfo.ToTime;
				} else {
					return ToTime;
				}
			}
		}

		/// <summary>
		/// セール状態かを判定
		/// </summary>
		public bool IsSaleCloseFromOpenState {
			get {
				// True when a sale is cached but the current time has left its window, so the
				// Current values keep reporting that sale until UpdateSaleInfo runs.
				return mSaleInfo != null && CheckIsSale(APIClock.Instance.Now, mSaleInfo) == false;
			}
		}

		/// <summary>
		/// セール状態かを判定
		/// </summary>
		public bool IsSaleOpenFromCloseState {
			get {
				// True when no sale is cached yet some sale in the list is active right now.
				return mSaleInfo == null && IsSaleNow;
			}
		}

		/// <summary>
		/// セール情報が設定されているか返す
		/// </summary>
		public bool IsSaleState {
			get {
				return mSaleInfo != null;
			}
		}

		/// <summary>
		/// 販売セール状態かどうか返す
		/// </summary>
		public bool IsSaleNow {
			get {
				// Scans the whole list on every read instead of using the cached sale.
				return GetLatestSaleModel() != null;
			}
		}

		protected AbstractReverseCoinShopItemModel()
		{

		}

		public virtual bool Purchasable(double unixtime)
		{
			return DateTimeUtils.IsDuration(unixtime, FromTime, ToTime);
		}

		public virtual void Purchased()
		{
			DecreaseRemainCount();
		}

		public void UpdateSaleInfo()
		{
			mSaleInfo = GetLatestSaleModel();
		}

		public override string ToString()
		{
			return string.Format("[AbstractReverseCoinShopItemModel: Name={0}, GoodsId={1}, Price={2}, FromTime={3}({4}), ToTime={5}({6}), RemainCount={7}]", Name, GoodsId, Price, FromTime, DateTimeUtils.FormatFromUnixTime(FromTime), ToTime, DateTimeUtils.FormatFromUnixTime(ToTime), RemainCount);
		}

		/// <summary>
		/// 残枚数を更新する	(枚数指定が無制限の場合は、減少しない
		/// </summary>
		/// <returns>The remain count.</returns>
		protected int DecreaseRemainCount()
		{
			// The prefix decrement returns the new value: 3 becomes 2 and returns 2, and 1 becomes
			// 0. A value of -1 is returned unchanged.
			return RemainCount != -1 ? --RemainCount : RemainCount;
		}

		protected void ParseReverseCoinInfo(JSONNode node)
		{
			GoodsId = ParseJSONValue<int>(node, "goods_id", 0);
			// A missing or zero goods_id stops parsing here, leaving every other field at its
			// default.
			if (GoodsId == 0) {
				return;
			}
			FromTime = ParseJSONValue<double>(node, "from_time", 0);
			ToTime = ParseJSONValue<double>(node, "to_time", -1);
			Price = ParseJSONValue<int>(node, "price", 0);
			RemainCount = ParseJSONValue<int>(node, "remain_count", -1);
			mSaleList = new List<ImmutableReverseCoinSaleModel>();
			if (ValidateJSONValue(node, "sale")) {
				JSONArray arr = node["sale"].AsArray;
				for (var i = 0; i < arr.Count; i++) {
					ImmutableReverseCoinSaleModel model = new ImmutableReverseCoinSaleModel(arr[i]);
					mSaleList.Add(model);
					// Only the first sale active at parse time is cached; later entries are only
					// kept in the list.
					if (mSaleInfo == null && CheckIsSale(APIClock.Instance.Now, model)) {
						mSaleInfo = model;
					}
				}
			}
		}


		private List<ImmutableReverseCoinSaleModel> mSaleList;
		private ImmutableReverseCoinSaleModel mSaleInfo;

		private bool CheckIsSale(double time, ImmutableReverseCoinSaleModel saleModel)
		{
			return DateTimeUtils.IsDuration(time, saleModel.FromTime, saleModel.ToTime);
		}

		private ImmutableReverseCoinSaleModel GetLatestSaleModel()
		{
			// Returns the first active sale in list order, so when sales overlap the earlier JSON
			// entry wins.
			for (int i = 0; i < mSaleList.Count; i++) {
				if (CheckIsSale(APIClock.Instance.Now, mSaleList[i])) {
					return mSaleList[i];
				}
			}
			return null;
		}
	}
}
