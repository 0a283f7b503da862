/*
 * Reads one store product's id, name, catch phrase, price and label from a JSON node during
 * construction. The name has the bracketed app title removed, and the price text is converted to
 * an int, with the text "null" taken as 0. IsSpecialPack is derived from Label on every read.
 */
using System;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// 実際に商取に使用される基礎情報。
    /// </summary>
    [Serializable]
    public class ImmutablePurchaseProductModel : AppModel
    {
        private static readonly Dictionary<int, int> PRODUCTS = new Dictionary<int, int>();

        public ImmutablePurchaseProductModel(JSONNode node)
        {
            Parse(node);
        }

        public int Id { get; protected set; }

        public string Name { get; protected set; }

        public string Description { get; protected set; }

        public string CatchPhrase { get; protected set; }

        public int Price { get; protected set; }

        public int Label { get; protected set; }

        public bool IsSpecialPack
        { // 21以上がスペシャルパック
            // Example: label 21 or 30 counts as a special pack, and label 20 does not.
            get { return Label >= 21; }
        }

        public bool IsSale { get; protected set; }

        public double FromSaleTime { get; protected set; }

        public double ToSaleTime { get; protected set; }

        public bool IsUnlimitToSaleTime { get; protected set; }

        public int SaleTimes { get; protected set; }

        public int SaleRemainTimes { get; protected set; }

        public string SaleURL { get; protected set; }

        public SakashoProductType SaleType { get; protected set; }

        public override string ToString()
        {
            return string
                .Format("[ImmutablePurchaseProductModel: Id={0}, Name={1}, Description={2}, CatchPhrase={3}, Price={4}, Label={5}]",
                    Id, Name, Description, CatchPhrase, Price, Label);
        }

        private void Parse(JSONNode node)
        {
            Id = ParseJSONValue<int>(node, "id", 0);
            Name = ParseJSONValue<string>(node, "name", string.Empty);
            // 商品名からアプリ名の表記を削除
            Name = Name.Replace("(逆転オセロニア)", string.Empty);
            CatchPhrase = ParseJSONValue<string>(node, "catchphrase", string.Empty);
            // The price arrives as a string, and anything other than "null" is handed to
            // int.Parse, so it has to be plain integer text such as "120".
            string strPrice = ParseJSONValue<string>(node, "price", string.Empty);
            // 無料VCでは"null"が入る
            if (strPrice != "null")
            {
                Price = int.Parse(strPrice);
            }
            else
            {
                Price = 0;
            }

            // Description is always empty after parsing, and the sale properties from IsSale
            // through SaleType are not set by this parser.
            Description = string.Empty;
            Label = ParseJSONValue<int>(node, "label", 0);
        }
    }
}
