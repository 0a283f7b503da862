/*
 * Parses the response of a finished purchase from raw JSON text into the server time and a list of
 * balance models. The constructor parses the text and stores the product id before calling Parse,
 * because Parse passes that id to each balance. LastBalance picks the final balance for callers
 * that expect only one.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using SimpleJSON;


namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// 購入完了時に返るモデル
    /// </summary>
    [Serializable]
    public class ImmutableSakashoPurchasedModel : AppModel
    {
        public ImmutableSakashoPurchasedModel(int productId, string data)
        {
            JSONNode node = JSONNode.Parse(data);
            ProductId = productId;
            Parse(node);
        }

        /// <summary>
        /// どのプロダクトの購入確認結果かを保持するプロパティです。
        /// 連続処理時判別用に使用されます。
        /// </summary>
        public int ProductId { get; protected set; }

        /// <summary>
        /// サーバー時刻
        /// </summary>
        public double SakashoCurrentTime { get; protected set; }

        public List<ImmutableSakashoBalanceModel> Balances { get; private set; }

        /// <summary>
        /// 通常は一つだけしか返ってこないリストだが
        /// 返ってきた場合は一番最後を残すようにしている。
        /// </summary>
        public ImmutableSakashoBalanceModel LastBalance
        {
            get
            {
                if (Balances.Count == 0)
                {
                    return null;
                }
                // Returns null when the list is empty. With several balances the last one wins, so
                // three entries give index 2.
                return Balances[Balances.Count - 1];
            }
        }

        public override string ToString()
        {
            return string.Format("[ImmutableSakashoPurchasedModel: \nSakashoCurrentTime={0}, \nBalances.Count={1}]", SakashoCurrentTime, Balances.Count);
        }

        private void Parse(JSONNode node)
        {
            SakashoCurrentTime = ParseJSONValue<double>(node, "SAKASHO_CURRENT_DATE_TIME", 0);
            // The list is created before the key check, so Balances is never null and Count works
            // even when there are no balances.
            Balances = new List<ImmutableSakashoBalanceModel>();

            // balances以下をパースします。
            if (ValidateJSONValue(node, "balances"))
            {
                JSONArray nodeArray = node["balances"].AsArray;
                for (int i = 0, size = nodeArray.Count; i < size; i++)
                {
                    ImmutableSakashoBalanceModel balance = new ImmutableSakashoBalanceModel(ProductId, nodeArray[i]);
                    Balances.Add(balance);
                    // Each parsed balance is written to the log as a warning through its ToString.
                    UnityEngine.Debug.LogWarning(balance);
                }
            }
        }
    }
}
