/*
 * Parses a recovery response, given as raw JSON text, into a flat list of balances and a list of
 * per-product errors. Each entry under success carries a product_id and a response whose balances
 * are each wrapped with that id. Entries under error become ImmutuableSakashoRevoeryErrorModel
 * values. Both lists are created before any key is checked, so they are never null after
 * construction, which ToString relies on for its counts.
 */
using System.Collections.Generic;
using System;
using SimpleJSON;
using UnityEngine;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableSakashoRecoveryModel : AppModel
    {
        /// <summary>
        /// The raw text is parsed here. The parsed node, each recovered product id and each balance
        /// are written to the Unity warning log.
        /// </summary>
        public ImmutableSakashoRecoveryModel(string data)
        {
            var node = JSONNode.Parse(data);

            Debug.LogWarning("課金リカバリのJSON");
            Debug.LogWarning(node);

            Parse(node);
        }

        public double SakashoCurrentTime { get; protected set; }

        public List<ImmutableSakashoBalanceModel> Balances { get; private set; }

        /// <summary>
        /// Returns null on an empty list; otherwise it returns the last balance of the last success
        /// entry. E.g. entries with product 5 holding balances [a, b] and product 7 holding [c]
        /// give c.
        /// </summary>
        public ImmutableSakashoBalanceModel LastBalance
        {
            get
            {
                if (this.Balances.Count == 0)
                {
                    return null;
                }
                return this.Balances[Balances.Count - 1];
            }
        }

        public List<ImmutuableSakashoRevoeryErrorModel> Errors { get; private set; }

        public override string ToString()
        {
            return string.Format("[ImmutableSakashoRecoveryModel: \nSakashoCurrentTime = {0}, \nBalances.Count = {1}, \nLastBalance ={2}, \nErrors.Count = {3}]"
                                 , SakashoCurrentTime, Balances.Count, LastBalance, Errors.Count);
        }

        private void Parse(JSONNode node)
        {
            Balances = new List<ImmutableSakashoBalanceModel>();
            this.Errors = new List<ImmutuableSakashoRevoeryErrorModel>();

            if (ValidateJSONValue(node, "success"))
            {
                var successList = node["success"].AsArray;

                for (int i = 0, count = successList.Count; i < count; i++)
                {
                    var success = successList[i];
                    // product_id is read as an int here but as a string in the error model. A
                    // missing id here becomes 0.
                    var productId = ParseJSONValue(success, "product_id", 0);
                    Debug.LogWarning("リカバリしたproduct_id: " + productId);

                    // Each success entry is read as response.balances directly, with no key check.
                    // Every balance in it is wrapped with this entry's product id and appended in
                    // order.
                    var response = success["response"];
                    var balanceList = response["balances"].AsArray;
                    for (int j = 0; j < balanceList.Count; j++)
                    {
                        var balance = new ImmutableSakashoBalanceModel(productId, balanceList[j]);
                        Balances.Add(balance);
                        Debug.LogWarning(balance.ToString());
                    }
                }
            }

            if (ValidateJSONValue(node, "error"))
            {
                var errorList = node["error"].AsArray;
                var count = errorList.Count;
                for (int i = 0; i < count; i++)
                {
                    ImmutuableSakashoRevoeryErrorModel model = new ImmutuableSakashoRevoeryErrorModel(errorList[i]);
                    this.Errors.Add(model);
                }
            }
        }
    }

    /// <summary>
    /// Error entry for one product. Its product_id and recovery_error_code are read as strings with
    /// null as their defaults.
    /// </summary>
    public class ImmutuableSakashoRevoeryErrorModel : AppModel
    {
        public ImmutuableSakashoRevoeryErrorModel(JSONNode node)
        {
            this.ProductId = ParseJSONValue<string>(node, "product_id", null);
            this.ErrorCode = ParseJSONValue<string>(node, "recovery_error_code", null);
        }

        public string ProductId { get; private set; }

        public string ErrorCode { get; private set; }

        public override string ToString()
        {
            return string.Format("[ImmutuableSakashoRevoeryErrorModel: \nProductId={0}, ErrorCode={1}]", ProductId,
                                 ErrorCode);
        }
    }
}
