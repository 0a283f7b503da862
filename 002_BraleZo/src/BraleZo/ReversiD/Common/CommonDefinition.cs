/*
 * Converts text identifiers (class IDs, skill IDs, rarity, card flags, evolution types) into the
 * game's enums, and derives number styles and card levels from them. Skill lookup is a chain:
 * SkillIdToSkillType picks a code segment from the ID, EffectStrToSkillType maps that code to a
 * SkillType, and SkillIdToDmgType and SkillIdToStyle translate that type further. Card level comes
 * from a private cumulative experience table that is scanned in a loop. All members are static,
 * and the tables are built once when the type loads. Most unrecognised input falls back to an
 * UNKNOWN or default enum value, but some methods throw on malformed text.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace BraleZo.ReversiD.Common
{
public static class CommonDefinition
{
    /// <summary>
    /// デッキの枚数ピッタリ.
    /// </summary>
    public static readonly int DECK_CAPACITY = 16;

    /// <summary>
    /// クラスのIDから内部的に使用する値への変換テーブル
    /// </summary>
    public static readonly Dictionary<string, ClassMatchId> classMatchIdMap = new Dictionary<string, ClassMatchId>() {
        { "Di_0", ClassMatchId.DI_0 },
        { "Di_1", ClassMatchId.DI_1 },
        { "Di_2", ClassMatchId.DI_2 },
        { "Di_3", ClassMatchId.DI_3 },
        { "Pl_0", ClassMatchId.PL_0 },
        { "Pl_1", ClassMatchId.PL_1 },
        { "Pl_2", ClassMatchId.PL_2 },
        { "Pl_3", ClassMatchId.PL_3 },
        { "Go_0", ClassMatchId.GO_0 },
        { "Go_1", ClassMatchId.GO_1 },
        { "Go_2", ClassMatchId.GO_2 },
        { "Go_3", ClassMatchId.GO_3 },
        { "Si_0", ClassMatchId.SI_0 },
        { "Si_1", ClassMatchId.SI_1 },
        { "Si_2", ClassMatchId.SI_2 },
        { "Si_3", ClassMatchId.SI_3 },
        { "Br_0", ClassMatchId.BR_0 },
        { "Br_1", ClassMatchId.BR_1 },
        { "Br_2", ClassMatchId.BR_2 },
        { "Br_3", ClassMatchId.BR_3 },
    };

    /// <summary>
    /// レベルアップに必要な累計経験値テーブル
    /// </summary>
    private static int[] cardGrowth = new int[] {
        15, 35, 56, 78, 101, 126, 152, 179, 207, 237,
        268, 301, 336, 372, 410, 450, 492, 536, 582, 631,
        682, 736, 792, 851, 913, 978, 1046, 1118, 1193, 1272,
        1355, 1442, 1534, 1630, 1731, 1837, 1948, 2065, 2188, 2317,
        2452, 2594, 2743, 2900, 3065, 3238, 3419, 3609, 3809, 4019,
        4239, 4470, 4713, 4968, 5236, 5517, 5812, 6122, 6448, 6790,
        7149, 7526, 7922, 8338, 8774, 9232, 9713, 10218, 10748
    };

    /// <summary>
    /// クラスのIDから内部的に使用する値への変換
    /// </summary>
    public static ClassMatchId ClassIdToEnum(string classId)
    {
        // Null, empty or unlisted IDs return default(ClassMatchId), the enum's zero value, so an
        // unknown ID looks the same as that member. Keys are case-sensitive: "Di_0" gives DI_0,
        // but "di_0" gives the default.
        return !string.IsNullOrEmpty(classId) && classMatchIdMap.ContainsKey(classId)
            ? classMatchIdMap[classId] : default(ClassMatchId);
    }

    /// <summary>
    /// スキルの種類からマッチング用のスキルダメージの種類を判別する
    /// </summary>
    /// <remarks>
    /// 「バフ」「ダメージ」はどちらもDMGを返す
    /// </remarks>
    public static SkillDamageType SkillIdToDmgType(string skillId)
    {
        // BUFF and DAMAGE both collapse to DMG. Every unlisted type, such as DEBUFF, PROTECTION or
        // UNKNOWN, returns NO_SKILL.
        switch (SkillIdToSkillType(skillId))
        {
            case SkillType.BUFF:
            case SkillType.DAMAGE:
                return SkillDamageType.DMG;
            case SkillType.HEAL:
                return SkillDamageType.HEAL;
            case SkillType.POISON:
                return SkillDamageType.POISON;
            case SkillType.DRAIN:
                return SkillDamageType.DRAIN;
            default:
                return SkillDamageType.NO_SKILL;
        }
    }

    /// <summary>
    /// スキルのIDからスタイルの種類へ変換
    /// </summary>
    public static NumberStyle SkillIdToStyle(string skillId)
    {
        // Passing DEFAULT skips the ITALIC and BOLD checks and uses the final else table.
        return SkillTypeToStyle(SkillIdToSkillType(skillId), NumberFontStyle.DEFAULT);
    }

    /// <summary>
    /// スキルのタイプからスタイルの種類へ変換
    /// </summary>
    /// <param name="type">スキルのタイプ</param>
    /// <param name="fontStyle">フォントの種類</param>
    /// <returns></returns>
    public static NumberStyle SkillTypeToStyle(this SkillType type, NumberFontStyle fontStyle)
    {
        // Each font style has its own table. Only the BOLD table maps EXTENTION and STATUSUP (to
        // RAINBOW84B). In the italic table those types hit the default case, log an error and come
        // back as PURPLE84I.
        if (fontStyle == NumberFontStyle.ITALIC)
        {
            switch (type)
            {
                case SkillType.BUFF:
                case SkillType.PARAM_CHANGE:
                case SkillType.EXPAND_HP:
                case SkillType.PENETRATE:
                case SkillType.CURSE_BUFF :
                    return NumberStyle.YELLOW84I;
                case SkillType.PROTECTION:
                    return NumberStyle.LIGHTBLUE84I;
                case SkillType.HEAL:
                case SkillType.DRAIN:
                    return NumberStyle.GREEN84I;
                case SkillType.DEBUFF:
                    return NumberStyle.BLUE84I;
                case SkillType.POISON:
                    return NumberStyle.RED_PURPLE84I;
                case SkillType.COUNTER:
                case SkillType.DAMAGE:
                case SkillType.CURSE_DAMAGE :
                    return NumberStyle.PURPLE84I;
                case SkillType.AVOID:
                case SkillType.LOCK_BS:
                case SkillType.CELL_MODIFY:
                case SkillType.UNDEAD:
                case SkillType.SUMMON:
                case SkillType.CONFUSION:
                case SkillType.CURSE:
                    return NumberStyle.RED84I;
                default:
                    UnityEngine.Debug.LogError(string.Format("invalid skill type: {0}", type));
                    return NumberStyle.PURPLE84I;

            }
        }
        else if (fontStyle == NumberFontStyle.BOLD)
        {
            switch (type)
            {
                case SkillType.BUFF:
                case SkillType.PARAM_CHANGE:
                case SkillType.EXPAND_HP:
                case SkillType.PENETRATE:
                case SkillType.CURSE_BUFF :
                    return NumberStyle.YELLOW84B;
                case SkillType.PROTECTION:
                    return NumberStyle.LIGHTBLUE84B;
                case SkillType.HEAL:
                case SkillType.DRAIN:
                    return NumberStyle.GREEN84B;
                case SkillType.DEBUFF:
                    return NumberStyle.BLUE84B;
                case SkillType.POISON:
                    return NumberStyle.RED_PURPLE84B;
                case SkillType.COUNTER:
                case SkillType.DAMAGE:
                case SkillType.CURSE_DAMAGE :
                    return NumberStyle.PURPLE84B;
                case SkillType.AVOID:
                case SkillType.LOCK_BS:
                case SkillType.CELL_MODIFY:
                case SkillType.UNDEAD:
                case SkillType.SUMMON:
                case SkillType.CONFUSION:
                case SkillType.CURSE:
                    return NumberStyle.RED84B;
                case SkillType.EXTENTION:
                case SkillType.STATUSUP:
                    return NumberStyle.RAINBOW84B;
                default:
                    UnityEngine.Debug.LogError(string.Format("invalid skill type: {0}", type));
                    return NumberStyle.PURPLE84B;

            }
        }
        else
        {
            // Any style other than ITALIC or BOLD lands here. Unlike the other tables, BUFF-like
            // types use ORANGE84, PROTECTION shares BLUE84 with DEBUFF, and the default returns
            // YELLOW84 without logging.
            switch (type)
            {
                case SkillType.HEAL:
                case SkillType.DRAIN:
                    return NumberStyle.GREEN84;
                case SkillType.BUFF:
                case SkillType.PENETRATE:
                case SkillType.CURSE_BUFF:
                    return NumberStyle.ORANGE84;
                case SkillType.DEBUFF:
                    return NumberStyle.BLUE84;
                case SkillType.COUNTER:
                case SkillType.DAMAGE:
                case SkillType.CURSE_DAMAGE:
                    return NumberStyle.PURPLE84;
                case SkillType.PROTECTION:
                    return NumberStyle.BLUE84;
                case SkillType.POISON:
                    return NumberStyle.RED_PURPLE84;
                case SkillType.AVOID:
                case SkillType.LOCK_BS:
                case SkillType.CELL_MODIFY:
                case SkillType.UNDEAD:
                case SkillType.SUMMON:
                case SkillType.CONFUSION:
                case SkillType.CURSE:
                    return NumberStyle.RED84;
                case SkillType.PARAM_CHANGE:
                case SkillType.EXPAND_HP:
                    return NumberStyle.YELLOW84;
                default:
                    return NumberStyle.YELLOW84;
            }
        }
    }

    /// <summary>
    /// スキルIDからスキルの種類を判定
    /// </summary>
    /// <remarks>
    /// AVOID 以外はスキルIDを分割し、CELL_xxx は2番目、それ以外は先頭の要素をスキルの種類とする
    /// </remarks>
    /// <param name="id">スキルID</param>
    /// <returns>対応するスキルの種類</returns>
    public static SkillType SkillIdToSkillType(this string id)
    {
        // "AVOID" has no underscore, so splitting would yield "AVOID" itself. The switch only
        // knows "AV", so without this check the ID would become UNKNOWN.
        if (id == "AVOID")
        {
            return SkillType.AVOID;
        }
        // Contains matches "CELL" anywhere in the ID, then takes the second segment; otherwise it
        // takes the first. For example, "CELL_DMG_1" gives "DMG", which is DAMAGE, and "BF_2"
        // gives "BF", which is BUFF. id must be non-null, and a CELL ID needs an underscore or
        // index [1] throws.
        string effectStr = id.Contains("CELL") ? id.Split('_')[1] : id.Split('_')[0];
        // "NullSkillDef" returns default(SkillType), the zero-valued member, instead of the
        // UNKNOWN the switch would give.
        return effectStr == "NullSkillDef" ? default(SkillType) : EffectStrToSkillType(effectStr);
    }

    /// <summary>
    /// スキルの種類をエフェクト名の文字列から取得
    /// </summary>
    /// <param name="effectStr">対応するエフェクトのエフェクトに使用する文字列</param>
    /// <returns>スキルの種類</returns>
    public static SkillType EffectStrToSkillType(string effectStr)
    {
        // Several codes share a type: BF, GOD, DEMON and DRAGON are all BUFF; HL and HEAL are
        // HEAL; HUP, AUP and HAUP are STATUSUP. Matching is exact and case-sensitive.
        switch (effectStr)
        {
            case "BF":
            case "GOD":
            case "DEMON":
            case "DRAGON":
                return SkillType.BUFF;
            case "DBF": return SkillType.DEBUFF;
            case "DMG": return SkillType.DAMAGE;
            case "CTR": return SkillType.COUNTER;
            case "PS": return SkillType.POISON;
            case "PR": return SkillType.PROTECTION;
            case "HL":
            case "HEAL":
                return SkillType.HEAL;
            case "EH": return SkillType.PARAM_CHANGE;
            case "AV": return SkillType.AVOID;
            case "BSL": return SkillType.LOCK_BS;
            case "DR": return SkillType.DRAIN;
            case "IHP": return SkillType.EXPAND_HP;
            case "CC": return SkillType.CELL_MODIFY;
            case "SLU": return SkillType.EXTENTION;
            case "HUP":
            case "AUP":
            case "HAUP":
                return SkillType.STATUSUP;
            case "UND": return SkillType.UNDEAD;
            case "PEN": return SkillType.PENETRATE;
            case "SMN": return SkillType.SUMMON;
            case "CNF": return SkillType.CONFUSION;
            case "CRS": return SkillType.CURSE;
            case "CRSBF": return SkillType.CURSE_BUFF;
            case "CRSDMG": return SkillType.CURSE_DAMAGE;
            default:
                return SkillType.UNKNOWN;
        }
    }

    /// <summary>
    /// レアリティを取得
    /// </summary>
    public static Rarity GetRarityByText(string rarityText)
    {
        // Non-empty text must parse as an integer or int.Parse throws. The cast does not check
        // that the number is a defined Rarity member.
        return !string.IsNullOrEmpty(rarityText)
            ? (Rarity)(int.Parse(rarityText))
            : default(Rarity);
    }

    /// <summary>
    /// 経験値からレベルを計算する
    /// </summary>
    /// <returns></returns>
    public static int GetCardLevelByExp(int exp)
    {
        // exp > threshold - 1 means exp >= threshold, so the loop counts the thresholds already
        // reached. Exp 14 stays at level 1, exp 15 gives level 2, and exp 35 gives level 3. Level
        // tops out at 70, one above the 69 entries, and negative exp stays at 1.
        int index = 0;
        int level = 1;
        while (index < cardGrowth.Length && exp > (cardGrowth[index] - 1))
        {
            level++;
            index++;
        }
        return level;
    }

    /// <summary>
    /// カードフラグを文字列から取得
    /// </summary>
    internal static CardFlag GetCardFlagByString(string flag)
    {
        // Null returns UNKNOWN early. Any other text must match "new" or "protect" exactly.
        if (null == flag)
        {
            return CardFlag.UNKNOWN;
        }

        switch (flag)
        {
        case "new": return CardFlag.NEW;
        case "protect": return CardFlag.PROTECTED;
        default: return CardFlag.UNKNOWN;
        }
    }

    /// <summary>
    /// 種族名
    /// </summary>
    public static string GetName(this Tribe tribe)
    {
        string[] names = {"UNKNOWN", "神", "魔", "竜", "GIANT", "ALL"};

        // The enum's integer value indexes the array directly. Tribe values must therefore be 0
        // through 5 in this order; any other value throws IndexOutOfRangeException.
        return names[(int)tribe];
    }

    /// <summary>
    /// 進化種別を取得
    /// </summary>
    public static EvolutionType GetEvolutionTypeByText(string evolutionTypeText)
    {
        // The match is exact and case-sensitive; null or any other text gives UNKNOWN.
        switch (evolutionTypeText)
        {
        case "normal": return EvolutionType.NORMAL;
        case "combat": return EvolutionType.COMBAT;
        default: return EvolutionType.UNKNOWN;
        }
    }

    /// <summary>
    /// 進化可能な進化種別をJSONArrayから取得
    /// </summary>
    public static EvolutionType GetCanEvolutionType(JSONArray ary)
    {
        if (null == ary)
        {
            return EvolutionType.UNKNOWN;
        }

        // A single entry is converted through its text. Two entries give BOTH without their
        // contents being read. Empty or longer arrays give UNKNOWN.
        switch (ary.Count)
        {
        case 1:
            return GetEvolutionTypeByText(ary[0]);
        case 2:
            return EvolutionType.BOTH;
        default:
            return EvolutionType.UNKNOWN;
        }
    }
}
}
