/*
 * Holds the player's purchase age bracket and monthly spending, read from a server JSON node, and
 * decides whether a given price can be bought. Parse fills every property once in the constructor,
 * and the derived properties and methods only read them. ValidatePurchase first asks
 * IsSetAgeRequired and then checks the bracket's limit. IsSelectable folds that result into a yes
 * or no. UsableAmount and the two text getters read the same fields for display.
 */
using System;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Models
{
    [Serializable]
    public class ImmutablePurchaseAgeRangeModel : AppModel
    {
        public ImmutablePurchaseAgeRangeModel(JSONNode node)
        {
            Parse(node);
        }

        public PurchaseAgeZone AgeZone { get; private set; }
        public double ToTime { get; private set; }

        public int MonthlyAmount { get; protected set; }
        // 集計の状況により制限が変わるケースに対応する
        public int MonthlyAmountLimit { get; private set; }
        /// <summary>
        /// Parse sets this to true exactly when the parsed limit is 0, which includes an absent
        /// monthly_amount_limit because 0 is the fallback passed to ParseJSONValue.
        /// </summary>
        public bool IsUnlimited { get; private set; }

        // 年齢設定ボタンの表示 
        public bool MonthlyAmountLimitDisplayRequired
        {
            get
            {
                // The button needs a bracket of RANGE_1, RANGE_2 or RANGE_3 and a nonzero limit.
                return IsSetAgeZoneCompleted && !IsUnlimited;
            }
        }

        // 残りの利用可能額
        public int UsableAmount
        {
            get
            {
                // The checks run in this order, so a negative limit returns -1 before IsUnlimited
                // is looked at. Example: limit 5000 and spent 3000 give 2000, while spent 6000
                // logs a warning and is clamped to 0.
                if (MonthlyAmountLimit < 0)
                { // 上限金額の無い世代
                    return -1;
                }

                if (IsUnlimited)
                { // 無制限の世代
                    return int.MaxValue;
                }

                int result = (MonthlyAmountLimit - MonthlyAmount);
                if (result < 0)
                {
                    Debug.LogWarning("Invalid. MonthlyAmountLimit < MonthlyAmount");
                }
                result = Mathf.Max(0, result);

                return result;
            }
        }

        public bool IsSetAgeZoneCompleted
        {
            get
            {
                return AgeZone == PurchaseAgeZone.RANGE_1
                || AgeZone == PurchaseAgeZone.RANGE_2
                || AgeZone == PurchaseAgeZone.RANGE_3;
            }
        }

        public string GetAgeZoneTitle()
        {
            // UNKNOWN and NOT_REGISTERED share the unset text, and any other enum value reaches
            // the error log below.
            switch (AgeZone)
            {
                case PurchaseAgeZone.UNKNOWN:
                case PurchaseAgeZone.NOT_REGISTERED:
                    return "年齢設定 未設定";
                case PurchaseAgeZone.RANGE_1:
                    return "15歳以下のお客様";
                case PurchaseAgeZone.RANGE_2:
                    return "16歳以上19歳以下のお客様";
                case PurchaseAgeZone.RANGE_3:
                    return "20歳以上のお客様";
            }
            Debug.LogError("Invalid AgeZone = " + AgeZone);
            return "年齢設定 不正";
        }

        public string GetAgeZoneDescription()
        {
            switch (AgeZone)
            {
                case PurchaseAgeZone.UNKNOWN:
                case PurchaseAgeZone.NOT_REGISTERED:
                    return "年齢設定が未設定です。";
                case PurchaseAgeZone.RANGE_1:
                    return "15歳以下のお客様の有料コンテンツの購入は月額" + MonthlyAmountLimit + "円までとなっています。";
                case PurchaseAgeZone.RANGE_2:
                    return "16歳以上19歳以下のお客様の有料コンテンツの購入は月額" + MonthlyAmountLimit + "円までとなっています。";
                case PurchaseAgeZone.RANGE_3:
                    return "20歳以上のお客様は、月額制限はありません。";
            }
            Debug.LogError("Invalid AgeZone = " + AgeZone);
            return "年齢設定の値が不正です。";
        }

        public bool IsSelectable(int targetPrice)
        {
            PurchaseDisableReason reason = ValidatePurchase(targetPrice);
            // A price that only needs the age setting still counts as selectable, but
            // AGE_AMOUNT_OVER and INVALID_AGE_ZONE do not.
            return reason == PurchaseDisableReason.OK || reason == PurchaseDisableReason.NOT_REGISTERED_AGE_ZONE;
        }

        /// <summary>
        /// 年齢設定が必要かのチェック
        /// </summary>
        /// <param name="targetPrice">Target price.</param>
        public bool IsSetAgeRequired(int targetPrice)
        {
            // Once a bracket is chosen, no further age step is asked for. Otherwise the sum is
            // compared with >=, so reaching the limit exactly already requires it: limit 5000,
            // spent 4000 and price 1000 give 5000 and return true. With a limit of 0, any
            // non-negative sum returns true.
            if (IsSetAgeZoneCompleted)
            {
                return false;
            }

            int result = MonthlyAmount + targetPrice;
            return result >= MonthlyAmountLimit;
        }

        public PurchaseDisableReason ValidatePurchase(int targetPrice)
        {
            if (IsSetAgeRequired(targetPrice))
            {
                return PurchaseDisableReason.NOT_REGISTERED_AGE_ZONE;
            }

            int result = MonthlyAmount + targetPrice;
            // UNKNOWN has no case here, so unless the age check above already returned, it logs
            // and returns INVALID_AGE_ZONE.
            switch (AgeZone)
            {
                case PurchaseAgeZone.NOT_REGISTERED:
                    if (IsSetAgeRequired(targetPrice))
                    {
                        return PurchaseDisableReason.NOT_REGISTERED_AGE_ZONE;
                    }

                    return PurchaseDisableReason.OK;
                case PurchaseAgeZone.RANGE_1:
                case PurchaseAgeZone.RANGE_2:
                    // Here the limit itself is allowed: limit 5000, spent 4000 and price 1000 sum
                    // to 5000 and give OK, while a sum of 5001 gives AGE_AMOUNT_OVER.
                    return result <= MonthlyAmountLimit ? PurchaseDisableReason.OK : PurchaseDisableReason.AGE_AMOUNT_OVER;
                case PurchaseAgeZone.RANGE_3:
                    return PurchaseDisableReason.OK;
            }
            Debug.LogError("Invalid AgeZone = " + AgeZone);
            return PurchaseDisableReason.INVALID_AGE_ZONE;
        }

        protected void Parse(JSONNode node)
        {
            // An absent age_range means not registered. A present value is cast straight to the
            // enum, so numbers outside the named members end up in the default paths of the
            // switches above.
            if (ValidateJSONValue(node, "age_range"))
                AgeZone = (PurchaseAgeZone)(node["age_range"].AsInt);
            else
                AgeZone = PurchaseAgeZone.NOT_REGISTERED;
            MonthlyAmount = ParseJSONValue<int>(node, "monthly_amount", 0);
            MonthlyAmountLimit = ParseJSONValue<int>(node, "monthly_amount_limit", 0);
            IsUnlimited = MonthlyAmountLimit == 0;
            ToTime = ParseJSONValue<double>(node, "to_time", 0);
        }
    }
}
