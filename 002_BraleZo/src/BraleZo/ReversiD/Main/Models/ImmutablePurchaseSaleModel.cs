/*
 * Holds one sale entry read from JSON: its product id, sale window, sale counts, type, URL and
 * display text. Parse runs once in the constructor with a fallback for each missing key.
 * IsPurchasableNow combines the window, checked through APIClock, with the remaining count.
 * IsUnlimitToTime compares the end time with a fixed constant.
 */
using System;
using BraleZo.ReversiD.Models;
using UnityEngine;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// セールの情報を保持する
    /// 販売の情報は ProductModelで行います
    /// </summary>
    [Serializable]
    public class ImmutablePurchaseSaleModel : AppModel
    {
        /// <summary>
        /// This constant is compared in the same unit as ToTime, and any end time at or beyond it
        /// is treated as having no end.
        /// </summary>
        private const double UNLIMIT_TO_TIME = 1893423600000L; // 2030/01/01 00:00:00
        public ImmutablePurchaseSaleModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// プロダクトID
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// 販売開始日時
        /// </summary>
        public double FromTime { get; private set; }

        /// <summary>
        /// 販売終了日時
        /// </summary>
        public double ToTime { get; private set; }

        /// <summary>
        /// 販売可能回数
        /// </summary>
        public int SaleTimes { get; private set; }

        /// <summary>
        /// 残り回数
        /// </summary>
        public int SaleRemainTimes { get; private set; }

        /// <summary>
        /// 販売種別
        /// </summary>
        public SakashoProductType Type { get; private set; }

        /// <summary>
        /// 購入用URL
        /// </summary>
        public string URL { get; private set; }

        /// <summary>
        /// 説明文
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// 表示用商品名
        /// </summary>
        public string ProductName { get; private set; }

        /// <summary>
        /// 装飾種別
        /// </summary>
        public int Label { get; private set; }

        /// <summary>
        /// 無期限かどうか
        /// </summary>
        public bool IsUnlimitToTime
        {
            get
            {
                return ToTime >= UNLIMIT_TO_TIME;
            }

        }

        public string AssetBundleName { get; private set; }

        /// <summary>
        /// 現在購入可能かどうか
        /// </summary>
        public bool IsPurchasableNow()
        {
            // Both conditions are needed: an entry inside its window with remain_times 0 is not
            // purchasable, and neither is one with stock outside the window. A missing
            // remain_times parses as 0, so such an entry is never purchasable.
            return (APIClock.Instance.IsInSession(FromTime, ToTime) && SaleRemainTimes > 0);
        }

        private void Parse(JSONNode node)
        {
            Id = ParseJSONValue<int>(node, "product_id", 0);
            FromTime = ParseJSONValue<double>(node, "from_time", 0);
            ToTime = ParseJSONValue<double>(node, "to_time", 0);
            SaleTimes = ParseJSONValue<int>(node, "sale_times", 0);
            SaleRemainTimes = ParseJSONValue<int>(node, "remain_times", 0);
            // ParseEnum falls back to UNKNOWN, so an unreadable type matches neither the VC filter
            // nor the PACK filter of the sale list.
            Type = ParseEnum<SakashoProductType>(node, "type", SakashoProductType.UNKNOWN);
            URL = ParseJSONValue<string>(node, "url", string.Empty);
            Description = ParseJSONValue<string>(node, "desc", string.Empty);
            // A missing product name falls back to the placeholder " - " rather than an empty
            // string.
            ProductName = ParseJSONValue<string>(node, "product_name", " - ");
            Label = ParseJSONValue<int>(node, "label", 0);
            AssetBundleName = ParseJSONValue<string>(node, "assetbundle", string.Empty);
        }
    }
}
