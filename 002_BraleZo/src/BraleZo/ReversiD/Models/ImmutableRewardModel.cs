/*
 * Represents one reward of a single RewardType, built either from a JSON node or by a factory
 * method for one type. Each path sets Type, that type's own value field and Amount; the fields of
 * other types stay at their defaults. DetailName turns the type and values into display text and
 * caches it on first read. Parse reads reward_type first, then the fields for that type, then the
 * shared fields.
 */
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Models
{
    public class ImmutableRewardModel : AppModel
    {
        /// <summary>
        /// Used by the Create factories, which can set Type and the values directly because the
        /// setters are private to this class.
        /// </summary>
        public ImmutableRewardModel()
        {
        }

        public ImmutableRewardModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImmutableRewardModel"/> class.
        /// </summary>
        /// <param name="index">The index<see cref="int"/>.</param>
        /// <param name="node">The node<see cref="JSONNode"/>.</param>
        public ImmutableRewardModel(int index, JSONNode node)
        {
            // Index is set before Parse, and Parse never assigns it, so the value passed in is
            // kept.
            Index = index;
            Parse(node);
        }

        public static ImmutableRewardModel CreateGold(long gold)
        {
            ImmutableRewardModel instance = new ImmutableRewardModel();
            instance.Type = RewardType.GOLD;
            // Gold and Amount hold the same value; DetailName for GOLD reads Gold.
            instance.Gold = gold;
            instance.Amount = gold;

            return instance;
        }

        public static ImmutableRewardModel CreateVC(long vc)
        {
            ImmutableRewardModel instance = new ImmutableRewardModel();
            instance.Type = RewardType.VC;
            instance.VC = vc;
            instance.Amount = vc;

            return instance;
        }

        /// <summary>
        /// amount defaults to 1, and DetailName shows it as "name×amount".
        /// </summary>
        public static ImmutableRewardModel CreateCard(ImmutableCardModel card, int amount = 1)
        {
            ImmutableRewardModel instance = new ImmutableRewardModel();
            instance.Type = RewardType.CARD;
            instance.Card = card;
            instance.Amount = amount;

            return instance;
        }

        public static ImmutableRewardModel CreateEvoItem(ImmutableEvolutionItemModel evoItem, int amount = 1)
        {
            ImmutableRewardModel instance = new ImmutableRewardModel();
            instance.Type = RewardType.EVOITEM;
            instance.EvoItem = evoItem;
            instance.Amount = amount;

            return instance;
        }

        /// <summary>
        /// Creates the reverse coin.
        /// </summary>
        /// <param name="reverseCoin">The reverse coin.</param>
        /// <returns>The <see cref="ImmutableRewardModel"/>.</returns>
        public static ImmutableRewardModel CreateReverseCoin(long reverseCoin)
        {
            ImmutableRewardModel instance = new ImmutableRewardModel();
            instance.Type = RewardType.REVERSE_COIN;
            instance.ReverseCoin = reverseCoin;
            instance.Amount = reverseCoin;

            return instance;
        }

        /// <summary>
        /// Creates the cup point.
        /// </summary>
        /// <param name="amount">The amount.</param>
        /// <returns>The <see cref="ImmutableRewardModel"/>.</returns>
        public static ImmutableRewardModel CreateCupPoint(int amount)
        {
            // CupPoint and Amount both take the int amount, widened to long.
            ImmutableRewardModel instance = new ImmutableRewardModel();
            instance.Type = RewardType.CUP_POINT;
            instance.Amount = amount;
            instance.CupPoint = amount;

            return instance;
        }

        public static ImmutableRewardModel CreateBattleCoin(long battleCoin)
        {
            ImmutableRewardModel instance = new ImmutableRewardModel();
            instance.Type = RewardType.BATTLE_COIN;
            instance.BattleCoin = battleCoin;
            instance.Amount = battleCoin;

            return instance;
        }

        /// <summary>
        /// インデックス
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Read from "need_win_cnt" with a default of 0; the factories leave it 0.
        /// </summary>
        public int NeedWinCount { get; private set; }

        /// <summary>
        /// 報酬テキスト
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// <para>報酬種類</para>
        /// <para>結果報酬では、VCかCARDのみ</para>
        /// </summary>
        public RewardType Type { get; private set; }

        /// <summary>
        /// vc
        /// </summary>
        public long VC { get; private set; }

        /// <summary>
        /// Gets the gold.
        /// </summary>
        public long Gold { get; private set; }

        /// <summary>
        /// Gets the reverse coin.
        /// </summary>
        public long ReverseCoin { get; private set; }

        /// <summary>
        /// Gets the cup point.
        /// </summary>
        public long CupPoint { get; private set; }

        /// <summary>
        /// カードモデル
        /// </summary>
        public ImmutableCardModel Card { get; private set; }

        /// <summary>
        /// 施設半永久素材
        /// </summary>
        public ImmutableEvolutionItemModel EvoItem { get; private set; }

        /// <summary>
        /// 個数
        /// </summary>
        public long Amount { get; private set; }

        /// <summary>
        /// ガチャID
        /// </summary>
        public string GachaID { get; private set; }

        /// <summary>
        /// ガチャ名
        /// </summary>
        public string GachaName { get; private set; }

        /// <summary>
        /// ガチャ種別
        /// </summary>
        public GachaInfoType GachaInfo { get; private set; }

        public long BattleCoin { get; private set; }
        /// <summary>
        /// Cache for DetailName, where null means not built yet. Values are assigned only during
        /// construction or inside a factory before it returns, so a cached string stays accurate.
        /// </summary>
        private string mDetailName = null;

        /// <summary>
        /// 報酬の詳細表示用テキスト：n個手に入る、など
        /// </summary>
        public string DetailName
        {
            get
            {
                if (mDetailName != null)
                {
                    return mDetailName;
                }

                // CARD and EVOITEM dereference Card or EvoItem. Those are set only when that type
                // came from Parse or from the matching factory.
                switch (Type)
                {
                    case RewardType.CARD:
                        // A card named X with Amount 3 gives "X×3".
                        mDetailName = string.Format("{0}×{1}", Card.Name_JP, Amount);
                        break;
                    case RewardType.EVOITEM:
                        mDetailName = string.Format("{0}×{1}", EvoItem.Name, Amount);
                        break;
                    case RewardType.VC:
                        // VC, REVERSE_COIN and BATTLE_COIN show the value in their own field, not
                        // Amount.
                        mDetailName = "星のかけら×" + VC;
                        break;
                    case RewardType.REVERSE_COIN:
                        mDetailName = "逆転コイン×" + ReverseCoin;
                        break;
                    case RewardType.BATTLE_COIN:
                        mDetailName = "バトルコイン×" + BattleCoin;
                        break;
                    case RewardType.CUP_POINT:
                        mDetailName = "カップ戦" + CupPoint + "pt";
                        break;
                    case RewardType.GOLD:
                        // The "#,0" format groups thousands, so 1234567 gives "1,234,567ゴールド"
                        // under a culture that uses commas.
                        mDetailName = string.Format("{0:#,0}ゴールド", Gold);
                        break;
                    case RewardType.GACHA_TICKET:
                        // Produces "[" + name, an optional guaranteed-rarity suffix, then "]"; a
                        // name G with CERTAINTY_A gives "[G Aキャラ以上確定単発]", and OTHER gives just
                        // "[G]".
                        mDetailName = "[" + GachaName;
                        if (GachaInfo == GachaInfoType.CERTAINTY_A)
                        {
                            mDetailName += " Aキャラ以上確定単発";
                        }
                        else if (GachaInfo == GachaInfoType.CERTAINTY_S)
                        {
                            mDetailName += " Sキャラ以上確定単発";
                        }
                        mDetailName += "]";
                        break;
                    default:
                        // Any other type, including UNKNOWN from Parse, caches " - ". The error is
                        // therefore logged only on the first read per instance.
                        mDetailName = " - ";
                        Debug.LogError("Reward type is invalid." + Type);
                        break;
                }
                return mDetailName;
            }
        }

        public ClassMatchRewardType ClassMatchRewardType { get; private set; }

        /// <summary>
        /// パース処理
        /// </summary>
        /// <param name="node">JSONノード</param>
        private void Parse(JSONNode node)
        {
            // Falls back to UNKNOWN, which reaches the default branch below and leaves every
            // type-specific field unset.
            this.Type = ParseEnum<RewardType>(node, "reward_type", RewardType.UNKNOWN);
            switch (Type)
            {
                case RewardType.VC:
                    // For currency types "amount" is read twice: here with default 0 and below
                    // into Amount with default 1. A missing amount therefore gives VC 0 but Amount
                    // 1.
                    VC = ParseJSONValue<long>(node, "amount", 0);
                    break;
                case RewardType.GOLD:
                    Gold = ParseJSONValue<long>(node, "amount", 0);
                    break;
                case RewardType.REVERSE_COIN:
                    ReverseCoin = ParseJSONValue<long>(node, "amount", 0);
                    break;
                case RewardType.CUP_POINT:
                    CupPoint = ParseJSONValue<long>(node, "amount", 0);
                    break;
                case RewardType.BATTLE_COIN:
                    BattleCoin = ParseJSONValue<long>(node, "amount", 0);
                    break;
                case RewardType.CARD:
                    // The card and the evolution item are built from the whole reward node, not
                    // from a child node.
                    Card = new ImmutableCardModel(node);
                    break;
                case RewardType.EVOITEM:
                    EvoItem = new ImmutableEvolutionItemModel(node);
                    break;
                case RewardType.GACHA_TICKET:
                    GachaName = ParseJSONValue<string>(node, "gacha_name", string.Empty);
                    GachaID = ParseJSONValue<string>(node, "gacha_id", string.Empty);
                    GachaInfo = ParseEnum<GachaInfoType>(node, "gacha_info", GachaInfoType.OTHER);
                    break;
                default:
                    Debug.LogError("Invalid RewardType.");
                    break;
            }
            Amount = ParseJSONValue<long>(node, "amount", 1);
            NeedWinCount = ParseJSONValue<int>(node, "need_win_cnt", 0);
            Text = ParseJSONValue<string>(node, "text", string.Empty);


            // The value is uppercased before the check and the parse, so "abc" is tested as "ABC".
            // A missing or unmatched value leaves ClassMatchRewardType at its default.
            if (AppModel.ValidateJSONValue(node, "class_match_reward_type")
                && System.Enum.IsDefined(typeof(ClassMatchRewardType),
                                         node["class_match_reward_type"].Value.ToUpper()))
            {
                ClassMatchRewardType =
                    (ClassMatchRewardType)
                    System.Enum.Parse(typeof(ClassMatchRewardType), node["class_match_reward_type"].Value.ToUpper());
            }
        }
    }
}
