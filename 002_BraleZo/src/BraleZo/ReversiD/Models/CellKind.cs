/*
 * Turns a short cell-kind string such as "dmgA_self" into flags that describe which board cells a
 * skill targets, and can draw a random kind for a cell. The constructor strips an optional "_self"
 * or "_enemy" suffix to set an ownership flag, then sets one kind flag from the remaining word. An
 * unknown word only logs an error and leaves every kind flag false. The Tribe and SpecialCellType
 * properties derive enum values from those flags, and ToString builds a Japanese debug label.
 * GetRandomCellKind collects candidate strings for a target cell, picks one with a seeded
 * generator, and parses it with the same constructor.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using UnityEngine;

namespace BraleZo.ReversiD.Models
{
    /// <summary>
    /// 特殊マス、特定属性強化マス、属性強化マスなどの
    /// あるマスの特定にしようする条件を表す
    /// </summary>
    public class CellKind
    {
        /// <summary>
        /// Newtonsoft passes the serialized InitStr value to initstr, so a deserialized CellKind
        /// re-derives its flags by the same parsing. A null initstr throws at the first Contains
        /// call.
        /// </summary>
        [JsonConstructor]
        public CellKind(string initstr)
        {
            InitStr = initstr;

            string str = initstr;

            // The "_self" check comes first and Replace removes every occurrence, so "dmgA_self"
            // becomes "dmgA" with IsSelfOnly set. A string containing both suffixes keeps "_enemy"
            // and then fails the switch.
            if (str.Contains("_self"))
            {
                str = str.Replace("_self", string.Empty);
                IsSelfOnly = true;
            }
            else if (str.Contains("_enemy"))
            {
                str = str.Replace("_enemy", string.Empty);
                IsEnemyOnly = true;
            }

            // The match is exact and case-sensitive, so "dmgA" sets IsDmgA but "dmga" falls to the
            // default branch.
            switch (str)
            {
                case "empty":
                    IsEmpty = true;
                    break;
                case "any":
                    IsAny = true;
                    break;
                case "special":
                    IsSpecial = true;
                    break;
                case "buff":
                    IsBuff = true;
                    break;
                case "charabuff":
                    IsCharaBuff = true;
                    break;
                case "tribe":
                    IsTribe = true;
                    break;
                case "god":
                    IsGod = true;
                    break;
                case "demon":
                    IsDemon = true;
                    break;
                case "dragon":
                    IsDragon = true;
                    break;
                case "dmg":
                    IsDmg = true;
                    break;
                case "dmgA":
                    IsDmgA = true;
                    break;
                case "dmgB":
                    IsDmgB = true;
                    break;
                case "heal":
                    IsHeal = true;
                    break;
                case "question":
                    IsQuestion = true;
                    break;
                case "random":
                    IsRandom = true;
                    break;
                // Construction still succeeds here, with only the ownership flag possibly set.
                // Tribe and SpecialCellType then give NONE, and ToString gives "broken cell
                // kind.".
                default:
                    Debug.LogError(string.Format("unknown initstr: {0}", initstr));
                    break;
            }
        }

        /// <summary>
        /// Keeps the string exactly as given, suffix included, so it can be parsed again after
        /// deserialization.
        /// </summary>
        [JsonProperty]
        public string InitStr { get; private set; }

        /// <summary>
        /// ToString labels this kind as cells other than special cells.
        /// </summary>
        public bool IsEmpty { get; private set; }

        /// <summary>
        /// ToString labels this kind as cells where no piece has been placed yet.
        /// </summary>
        public bool IsAny { get; private set; }
        /// <summary>
        /// ToString labels this kind as any special cell.
        /// </summary>
        public bool IsSpecial { get; private set; }

        // バフ (神、魔、異形、全属性)
        public bool IsBuff { get; private set; }
        /// <summary>
        /// Maps to Tribe.ALL in the Tribe property, labelled as the all-tribe buff.
        /// </summary>
        public bool IsCharaBuff { get; private set; }
        /// <summary>
        /// Has no single Tribe value, so Tribe gives NONE for it; ToString labels it as any tribe
        /// buff.
        /// </summary>
        public bool IsTribe { get; private set; }

        // 特定属性強化マス
        public bool IsGod { get; private set; }
        /// <summary>
        /// IsGod, IsDemon and IsDragon map to Tribe.GOD, DEMON and DRAGON, checked in that order by
        /// the Tribe property.
        /// </summary>
        public bool IsDemon { get; private set; }
        public bool IsDragon { get; private set; }

        // ダメージ (A、B)
        public bool IsDmg { get; private set; }
        /// <summary>
        /// IsDmgA and IsDmgB map to DMG_A and DMG_B. IsDmg has no SpecialCellType of its own and
        /// yields NONE, being labelled "any damage".
        /// </summary>
        public bool IsDmgA { get; private set; }
        /// <summary>
        /// Unlike the plain damage flag, this one has its own SpecialCellType value.
        /// </summary>
        public bool IsDmgB { get; private set; }

        // 回復
        public bool IsHeal { get; private set; }

        // 「？」マス
        public bool IsQuestion { get; private set; }

        // いずれかの特殊マス
        public bool IsRandom { get; private set; }

        /// <summary>
        /// Set only by the "_self" suffix. Because the suffix checks use else-if, at most one of
        /// IsSelfOnly and IsEnemyOnly is true.
        /// </summary>
        public bool IsSelfOnly { get; private set; }

        /// <summary>
        /// Set only by the "_enemy" suffix, and only when "_self" was not found first.
        /// </summary>
        public bool IsEnemyOnly { get; private set; }

        /// <summary>
        /// 強化マスの属性
        /// </summary>
        public Tribe Tribe { get { return IsGod ? Tribe.GOD : IsDemon ? Tribe.DEMON : IsDragon ? Tribe.DRAGON : IsCharaBuff ? Tribe.ALL : Tribe.NONE; } }
        /// <summary>
        /// 特殊マスの種類
        /// </summary>
        public SpecialCellType SpecialCellType { get { return IsDmgA ? SpecialCellType.DMG_A : IsDmgB ? SpecialCellType.DMG_B :
        IsHeal ? SpecialCellType.HEAL : IsQuestion ? SpecialCellType.QUESTION : SpecialCellType.NONE; } }

        /// <summary>
        /// マスの種類をデバッグログにわかりやすく書くためにだけのメソッド。
        /// </summary>
        /// <returns>マスの種類</returns>
        public override string ToString()
        {
            // IsEmpty, IsAny, IsQuestion and IsRandom are tested before ownership, so
            // "question_self" prints just the "?" label. Otherwise the ownership flag chooses the
            // 自分用 (own), 敵用 (enemy) or unprefixed family. Within it, the first true flag in the
            // order special, buff, charabuff, tribe, god, demon, dragon, dmg, dmgA, dmgB, heal
            // picks the text. For example "dmgB_enemy" gives "敵用ダメージB". With no kind flag set,
            // every branch ends at "broken cell kind.".
            return IsEmpty
                       ? "特殊マス以外の"
                       : IsAny
                             ? "まだ駒が置かれていない"
                             : IsQuestion
                                   ? "「？」"
                                   : IsRandom
                                         ? "いずれかの特殊"
                                         : IsSelfOnly
                                               ? !IsSpecial
                                                         ? !IsBuff
                                                                   ? !IsCharaBuff
                                                                             ? !IsTribe
                                                                                       ? !IsGod
                                                                                                 ? !IsDemon
                                                                                                           ? !IsDragon
                                                                                                                     ? !IsDmg
                                                                                                                               ? !IsDmgA
                                                                                                                                         ? !IsDmgB
                                                                                                                                                   ? !IsHeal
                                                                                                                                                             ? "broken cell kind."
                                                                                                                                                             : "自分用回復"
                                                                                                                                                   : "自分用ダメージB"
                                                                                                                                         : "自分用ダメージA"
                                                                                                                               : "自分用のいずれかのダメージ"
                                                                                                                     : "自分用竜強化"
                                                                                                           : "自分用魔強化"
                                                                                                 : "自分用神強化"
                                                                                       : "自分用のいずれかの属性強化"
                                                                             : "自分用全属性強化"
                                                                   : "自分用のいずれかの強化"
                                                         : "いずれかの自分用"
                                               : IsEnemyOnly
                                                     ? !IsSpecial
                                                               ? !IsBuff
                                                                         ? !IsCharaBuff
                                                                                   ? !IsTribe
                                                                                             ? !IsGod
                                                                                                       ? !IsDemon
                                                                                                                 ? !IsDragon
                                                                                                                           ? !IsDmg
                                                                                                                                     ? !IsDmgA
                                                                                                                                               ? !IsDmgB
                                                                                                                                                         ? !IsHeal
                                                                                                                                                                   ? "broken cell kind."
                                                                                                                                                                   : "敵用回復"
                                                                                                                                                         : "敵用ダメージB"
                                                                                                                                               : "敵用ダメージA"
                                                                                                                                     : "敵用のいずれかのダメージ"
                                                                                                                           : "敵用竜強化"
                                                                                                                 : "敵用魔強化"
                                                                                                       : "敵用神強化"
                                                                                             : "敵用のいずれかの属性強化"
                                                                                   : "敵用全属性強化"
                                                                         : "敵用のいずれかの強化"
                                                               : "いずれかの敵用"
                                                     : !IsSpecial
                                                               ? !IsBuff
                                                                         ? !IsCharaBuff
                                                                                   ? !IsTribe
                                                                                             ? !IsGod
                                                                                                       ? !IsDemon
                                                                                                                 ? !IsDragon
                                                                                                                           ? !IsDmg
                                                                                                                                     ? !IsDmgA
                                                                                                                                               ? !IsDmgB
                                                                                                                                                         ? !IsHeal
                                                                                                                                                                   ? "broken cell kind."
                                                                                                                                                                   : "回復"
                                                                                                                                                         : "ダメージB"
                                                                                                                                               : "ダメージA"
                                                                                                                                     : "いずれかのダメージ"
                                                                                                                           : "竜強化"
                                                                                                                 : "魔強化"
                                                                                                       : "神強化"
                                                                                             : "いずれかの属性強化"
                                                                                   : "全属性強化"
                                                                         : "いずれかの強化"
                                                               : "いずれかの特殊";
        }

        /// <summary>
        /// Builds three owner groups of seven kinds each, then "question". A whole group is added
        /// only when the cell's SpecialCellOwner differs from that group's owner: BOTH for shared,
        /// skillRegion for self, and the inverted region for enemy. Inside a group, a kind is left
        /// out when the cell already has that tribe bonus or special type, whatever its owner.
        /// Example: an owner of BOTH with TribeBonus GOD skips the shared group and drops god_self
        /// and god_enemy. If skillRegion and its inverse both differ from BOTH, that leaves 6 + 6 +
        /// question = 13 candidates.
        /// </summary>
        public static CellKind GetRandomCellKind(ICell targetCell,
                                                 Region skillRegion,
                                                 RandomSeed randomSeed)
        {
            // 対象マスの現在の状態と異なる候補の中から、ランダムにマスの種類を選ぶ
            var kindStrs = new List<string>();

            // Shared-placement variants carry no suffix, so the parsed kind has neither ownership
            // flag.
            if (targetCell.SpecialCellOwner != Region.BOTH)
            {
                // 共通配置
                if (targetCell.TribeBonus != Tribe.GOD)
                {
                    kindStrs.Add("god");
                }
                if (targetCell.TribeBonus != Tribe.DEMON)
                {
                    kindStrs.Add("demon");
                }
                if (targetCell.TribeBonus != Tribe.DRAGON)
                {
                    kindStrs.Add("dragon");
                }
                if (targetCell.TribeBonus != Tribe.ALL)
                {
                    kindStrs.Add("charabuff");
                }
                if (targetCell.SpecialCellType != SpecialCellType.DMG_A)
                {
                    kindStrs.Add("dmgA");
                }
                if (targetCell.SpecialCellType != SpecialCellType.DMG_B)
                {
                    kindStrs.Add("dmgB");
                }
                if (targetCell.SpecialCellType != SpecialCellType.HEAL)
                {
                    kindStrs.Add("heal");
                }
            }

            // Self-placement variants are skipped only when the cell is already owned by the
            // skill's own region.
            if (targetCell.SpecialCellOwner != skillRegion)
            {
                // 自分配置
                if (targetCell.TribeBonus != Tribe.GOD)
                {
                    kindStrs.Add("god_self");
                }
                if (targetCell.TribeBonus != Tribe.DEMON)
                {
                    kindStrs.Add("demon_self");
                }
                if (targetCell.TribeBonus != Tribe.DRAGON)
                {
                    kindStrs.Add("dragon_self");
                }
                if (targetCell.TribeBonus != Tribe.ALL)
                {
                    kindStrs.Add("charabuff_self");
                }
                if (targetCell.SpecialCellType != SpecialCellType.DMG_A)
                {
                    kindStrs.Add("dmgA_self");
                }
                if (targetCell.SpecialCellType != SpecialCellType.DMG_B)
                {
                    kindStrs.Add("dmgB_self");
                }
                if (targetCell.SpecialCellType != SpecialCellType.HEAL)
                {
                    kindStrs.Add("heal_self");
                }
            }

            // The region opposing the skill's side, used as the owner of enemy placements.
            var skillRegionEnemyOwnerCell = BattleUtils.InvertRegion(skillRegion);
            if (targetCell.SpecialCellOwner != skillRegionEnemyOwnerCell)
            {
                // 敵配置
                if (targetCell.TribeBonus != Tribe.GOD)
                {
                    kindStrs.Add("god_enemy");
                }
                if (targetCell.TribeBonus != Tribe.DEMON)
                {
                    kindStrs.Add("demon_enemy");
                }
                if (targetCell.TribeBonus != Tribe.DRAGON)
                {
                    kindStrs.Add("dragon_enemy");
                }
                if (targetCell.TribeBonus != Tribe.ALL)
                {
                    kindStrs.Add("charabuff_enemy");
                }
                if (targetCell.SpecialCellType != SpecialCellType.DMG_A)
                {
                    kindStrs.Add("dmgA_enemy");
                }
                if (targetCell.SpecialCellType != SpecialCellType.DMG_B)
                {
                    kindStrs.Add("dmgB_enemy");
                }
                if (targetCell.SpecialCellType != SpecialCellType.HEAL)
                {
                    kindStrs.Add("heal_enemy");
                }
            }

            // "question" has no owner variants and is added once, unless the cell is already a
            // question cell.
            if (targetCell.SpecialCellType != SpecialCellType.QUESTION)
            {
                kindStrs.Add("question");
            }

            // 抽選する
            // シミュレータと画面表示で結果が変わらないよう、固定のシードで初期化した乱数を使う
            System.Random generator = new System.Random(randomSeed.Seed);
            // The upper bound is exclusive, so 13 candidates give an index from 0 to 12. A fresh
            // generator is made on every call, so the same seed and the same candidate list always
            // give the same pick. The list is empty only when the cell's owner equals all three
            // group owners and the cell is already a question cell; Next(0, 0) then returns 0 and
            // indexing the empty list throws.
            int select = generator.Next(0, kindStrs.Count);

            string kindStr = kindStrs[select];

            // Parsing the chosen string sets IsSelfOnly or IsEnemyOnly from its suffix.
            return new CellKind(kindStr);
        }
    }
}
