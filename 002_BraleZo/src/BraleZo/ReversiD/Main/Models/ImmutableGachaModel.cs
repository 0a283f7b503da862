/*
 * Describes one gacha as sent by the server: id and type, end time, banners, price per draw, the
 * gold gacha daily limit, and the sale, free-draw and disable settings for single and multi draws.
 * Parse maps each key with a fallback, using -1 for numbers where a negative value means no offer,
 * and computed properties turn those values into flags. GetRequiredStarPiece combines the flags
 * into the cost of a draw, while GetRequiredGold charges the plain price.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableGachaModel : AppModel
    {
        public const string FIRST_GACHA_ID = "p0000";
        public const string LILIA_GACHA_ID = "p9990";
        /// <summary>
        /// ImmutableGachaListModel drops entries with these ids while parsing.
        /// </summary>
        public static readonly List<string> OLD_LILIA_GACHA_IDS = new List<string>() { "p9999" };

        public string Id { get; protected set; }

        public bool IsLiliaGacha { get { return Id == LILIA_GACHA_ID; } }

        /// <summary>
        /// Reads both id sets from StaticData on every access.
        /// </summary>
        public bool IsSpecialGacha
        {
            get
            {
                return StaticData.Instance.CountdownGachaIds.Contains(Id) || StaticData.Instance.MiracleGachaIds.Contains(Id);
            }
        }

        public bool IsPremium { get { return Type == GachaType.PREMIUM; } }

        public bool IsGold { get { return Type == GachaType.GOLD; } }

        public GachaType Type { get; protected set; }

        public string Name { get; protected set; }

        public string Description { get; protected set; }

        public double ToTime { get; protected set; }

        /// <summary>
        /// Subtracts the window in milliseconds, so ToTime and APIClock.Instance.Now are compared
        /// on that scale; e.g. ToTime 1,000,000 and 5 minutes give 700,000, and the gacha counts as
        /// ending soon once Now passes that.
        /// </summary>
        public bool IsSoonEnd(int minutes)
        {
            var term = ToTime - minutes * 60 * 1000;
            return term < APIClock.Instance.Now;
        }

        public List<string> BannerURLs { get; protected set; }

        public string DescriptionURL { get; protected set; }

        public int Price { get; protected set; }

        public int GoldGachaTodayTimes { get; private set; }

        public int GoldGachaLimitPerDay { get; private set; }

        /// <summary>
        /// Limit minus today's count; both fall back to 0, so missing data gives 0.
        /// </summary>
        public int GoldGachaTodayRestTimes { get { return GoldGachaLimitPerDay - GoldGachaTodayTimes; } }

        public string RestTimeDesc { get; private set; }

        /// <summary>
        /// E.g. limit 3 and today 1 leave 2, so time 2 passes and time 3 fails.
        /// </summary>
        public bool AvailableGoldGacha(int time)
        {
            return GoldGachaTodayRestTimes >= time;
        }

        /// <summary>
        /// True whenever the time_to_free key is present; TimeToFree_11 then tells whether the draw
        /// is free right now.
        /// </summary>
        public bool IsConditionallyFree_11 { get; private set; }

        public int TimeToFree_11 { get; private set; }

        public bool IsFreeNow_11 { get { return IsConditionallyFree_11 && TimeToFree_11 == 0; } }

        /// <summary>
        /// A day sale price of 0 still counts as a sale; only the -1 fallback means none.
        /// </summary>
        public bool IsSalePriceNow_1 { get { return DaySalePrice >= 0; } }

        public int DaySalePrice { get; private set; }

        public ImmutableGachaBingoModel Bingo { get; private set; }

        public bool IsSConfirm { get; private set; }

        public int SaleCount_11 { get; private set; }

        public int SalePrice_11 { get; private set; }

        public bool IsSalePriceNow_11 { get { return SalePrice_11 >= 0; } }

        /// <summary>
        /// 1回ガチャ回しが無効かどうか
        /// </summary>
        public bool Disable_1 { get; private set; }

        /// <summary>
        /// 11回ガチャ回しが無効の場合
        /// 1回回した場合に無効になる11回ガチャ回し回数
        /// </summary>
        public int Count_11_OnDisable1 { get; private set; }

        /// <summary>
        /// 11回ガチャ回しが無効かどうか
        /// </summary>
        public bool Disable_11 { get; private set; }

        /// <summary>
        /// 1回ガチャ回しが無効の場合
        /// 11回回した場合に無効になる1回ガチャ回し回数
        /// </summary>
        public int Count_1_OnDisable11 { get; private set; }

        /// <summary>
        /// Only times equal to 10 takes the multi-draw branch: free gives 0, a sale gives
        /// SalePrice_11, otherwise it falls through. A single draw uses DaySalePrice when a sale is
        /// set. Every other case costs times × Price; e.g. Price 300 and times 10 with no offer
        /// gives 3000.
        /// </summary>
        public int GetRequiredStarPiece(int times)
        {
            if (times == 10)
            {
                if (IsFreeNow_11)
                {
                    return 0;
                }
                else if (IsSalePriceNow_11)
                {
                    return SalePrice_11;
                }
            }
            if (times == 1 && IsSalePriceNow_1)
            {
                return DaySalePrice;
            }
            return times * Price;
        }

        public int GetRequiredGold(int times)
        {
            return times * Price;
        }

        public ImmutableGachaModel(JSONNode node)
        {
            Parse(node);
        }

        public static ImmutableGachaModel CreateFirstPlayGacha()
        {
            // Parse runs with a null node, then the id, type and name are set by hand; every other
            // field keeps what Parse gave it.
            ImmutableGachaModel gacha = new ImmutableGachaModel(null);
            gacha.Id = FIRST_GACHA_ID;
            gacha.Type = GachaType.PREMIUM;
            gacha.Name = "FirstPlayGacha";
            return gacha;
        }

        private void Parse(JSONNode node)
        {
            Id = ParseJSONValue<string>(node, "gacha_id", null);
            Name = ParseJSONValue<string>(node, "gacha_name", string.Empty);
            Description = ParseJSONValue<string>(node, "desc", string.Empty);
            ToTime = ParseJSONValue<double>(node, "to_time", 0);
            Type = ParseEnum<GachaType>(node, "type", GachaType.UNKNOWN);
            // BannerURLs is always a list, and stays empty when banner_url is missing.
            BannerURLs = new List<string>();
            if (ValidateJSONValue(node, "banner_url"))
            {
                JSONArray array = node["banner_url"].AsArray;
                foreach (JSONNode item in array)
                {
                    BannerURLs.Add(item.Value);
                }
            }

            DescriptionURL = ParseJSONValue<string>(node, "desc_url", null);
            Price = ParseJSONValue<int>(node, "price", 0);

            GoldGachaTodayTimes = ParseJSONValue<int>(node, "today_times", 0);
            GoldGachaLimitPerDay = ParseJSONValue<int>(node, "limit_per_day", 0);
            RestTimeDesc = ParseJSONValue<string>(node, "reset_time_desc", string.Empty);
            // Non-empty reset text is wrapped in parentheses; empty text stays empty.
            if (RestTimeDesc != string.Empty)
            {
                RestTimeDesc = "(" + RestTimeDesc + ")";
            }

            IsConditionallyFree_11 = ValidateJSONValue(node, "time_to_free");
            TimeToFree_11 = ParseJSONValue<int>(node, "time_to_free", -1);
            DaySalePrice = ParseJSONValue<int>(node, "day_sale_price", -1);

            // The bingo lookup indexes the node directly, so it is skipped for a null node and
            // Bingo stays null.
            if (node != null)
            {
                Bingo = ImmutableGachaBingoModel.CreateIfExists(node["bingo"]);
            }
            IsSConfirm = ParseJSONValue<bool>(node, "s_confirm", false);
            SaleCount_11 = ParseJSONValue<int>(node, "sale_count", -1);
            SalePrice_11 = ParseJSONValue<int>(node, "sale_price", -1);
            Disable_1 = ParseJSONValue<bool>(node, "disable_single", false);
            Count_11_OnDisable1 = ParseJSONValue<int>(node, "eleven_count", -1);
            Disable_11 = ParseJSONValue<bool>(node, "disable_eleven", false);
            Count_1_OnDisable11 = ParseJSONValue<int>(node, "single_count", -1);
        }
    }
}
