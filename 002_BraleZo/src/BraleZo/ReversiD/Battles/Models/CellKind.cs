/*
 * Parses a cell-kind string such as "dmgA_enemy" into one base kind flag and at most one scope
 * flag, then derives a Tribe, a SpecialCellType and two Japanese display labels from those flags.
 * GetFinalCellKind turns an open-ended kind (random, private or unscoped) into a concrete scoped
 * CellKind for one target cell. It does so by comparing the cell's current tribe bonus, special
 * type and owner with the acting skill's region. GetRandomCellKind builds a list of candidate
 * kinds that would change the cell and picks one. Both seed System.Random from the given
 * RandomSeed, so the same seed and cell state give the same result. Only InitStr is serialized,
 * and the constructor rebuilds every flag from it.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraleZo.ReversiD.Battles.Models
{
    public class CellKind
    {
        /// <summary>
        /// Newtonsoft binds the serialized InitStr value to the initstr parameter by name, so a
        /// deserialized instance reparses the string and regains its flags.
        /// </summary>
        [JsonConstructor]
        public CellKind(string initstr)
        {
            // InitStr keeps the full string with its suffix; GetFinalCellKind relies on that to
            // replace "_private" or to append a scope.
            this.InitStr = initstr;
 
            // Only the first suffix found, in the order _self, _enemy, _private, _public, is
            // removed, so at most one scope flag is set; for example "heal_self" leaves kind
            // "heal" with IsSelfOnly true.
            string kind = initstr;
            if (kind.Contains("_self"))
            {
                kind = kind.Replace("_self", string.Empty);
                this.IsSelfOnly = true;
            }
            else if (kind.Contains("_enemy"))
            {
                kind = kind.Replace("_enemy", string.Empty);
                this.IsEnemyOnly = true;
            }
            else if (kind.Contains("_private"))
            {
                kind = kind.Replace("_private", string.Empty);
                this.IsPrivate = true;
            }
            else if (kind.Contains("_public"))
            {
                kind = kind.Replace("_public", string.Empty);
                this.IsPublic = true;
            }

            // The remaining base name must match exactly and case-sensitively, and "dmgA" and
            // "dmgB" are distinct from "dmg". An unknown name only logs an error and leaves every
            // base flag false.
            switch (kind)
            {
                case "empty":
                    this.IsEmpty = true;
                    break;
                case "any":
                    this.IsAny = true;
                    break;
                case "special":
                    this.IsSpecial = true;
                    break;
                case "buff":
                    this.IsBuff = true;
                    break;
                case "charabuff":
                    this.IsCharaBuff = true;
                    break;
                case "tribe":
                    this.IsTribe = true;
                    break;
                case "god":
                    this.IsGod = true;
                    break;
                case "demon":
                    this.IsDemon = true;
                    break;
                case "dragon":
                    this.IsDragon = true;
                    break;
                case "dmg":
                    this.IsDmg = true;
                    break;
                case "dmgA":
                    this.IsDmgA = true;
                    break;
                case "dmgB":
                    this.IsDmgB = true;
                    break;
                case "heal":
                    this.IsHeal = true;
                    break;
                case "savoid":
                    this.IsSAvoid = true;
                    break;
                case "question":
                    this.IsQuestion = true;
                    break;
                case "random":
                    this.IsRandom = true;
                    break;
                default:
                    UnityEngine.Debug.LogError(String.Format("unknown initstr: {0}", initstr));
                    break;
            }
        }
        /// <summary>
        /// The only serialized member; every Is* flag is derived from it by the constructor.
        /// </summary>
        [JsonProperty]
        public string InitStr { get; private set; }

        /// <summary>
        /// After a successful parse exactly one of these base flags is true; after an unknown name
        /// none is.
        /// </summary>
        public bool IsEmpty { get; private set; }
        public bool IsAny { get; private set; }
        public bool IsSpecial { get; private set; }
        public bool IsBuff { get; private set; }
        public bool IsCharaBuff { get; private set; }
        public bool IsTribe { get; private set; }
        public bool IsGod { get; private set; }
        public bool IsDemon { get; private set; }
        public bool IsDragon { get; private set; }
        public bool IsDmg { get; private set; }
        public bool IsDmgA { get; private set; }
        public bool IsDmgB { get; private set; }
        public bool IsHeal { get; private set; }
        public bool IsSAvoid { get; private set; }
        public bool IsQuestion { get; private set; }
        public bool IsRandom { get; private set; }
        /// <summary>
        /// At most one of these four scope flags is true; none means the kind carries no owner
        /// scope.
        /// </summary>
        public bool IsSelfOnly { get; private set; }
        public bool IsEnemyOnly { get; private set; }
        public bool IsPrivate { get; private set; }
        public bool IsPublic { get; private set; }

        /// <summary>
        /// The flags are checked in a fixed order, so god wins over demon and dragon. Charabuff
        /// maps to Tribe.ALL, and every other kind, including "tribe" itself, maps to UNKNOWN.
        /// </summary>
        public Tribe Tribe
        {
            get
            {
                if (IsGod) return Tribe.GOD;
                if (IsDemon) return Tribe.DEMON;
                if (IsDragon) return Tribe.DRAGON;
                if (IsCharaBuff) return Tribe.ALL;
                return Tribe.UNKNOWN;
            }
        }

        /// <summary>
        /// Only the four concrete special kinds and question map to a type; the generic "dmg",
        /// "special" and "random" kinds give UNKNOWN.
        /// </summary>
        public SpecialCellType SpecialCellType
        {
            get
            {
                if (IsDmgA) return SpecialCellType.DMG_A;
                if (IsDmgB) return SpecialCellType.DMG_B;
                if (IsHeal) return SpecialCellType.HEAL;
                if (IsSAvoid) return SpecialCellType.SAVOID;
                if (IsQuestion) return SpecialCellType.QUESTION;
                return SpecialCellType.UNKNOWN;
            }
        }

        /// <summary>
        /// Empty, any, question and random return before the scope flags are read. Otherwise the
        /// scope flag picks one of five label families and the base flag picks the word within it.
        /// </summary>
        public override string ToString()
        {
            if (IsEmpty) return "通常";
            if (IsAny) return "まだ駒が置かれていない";
            if (IsQuestion) return "「？」";
            if (IsRandom) return "いずれかの特殊";

            if (IsSelfOnly)
            {
                if (IsSpecial) return "自分用の特殊";
                if (IsBuff) return "自分用の強化";
                if (IsCharaBuff) return "自分用の全属性強化";
                if (IsTribe) return "自分用の属性強化";
                if (IsGod) return "自分用の神強化";
                if (IsDemon) return "自分用の魔強化";
                if (IsDragon) return "自分用の竜強化";
                if (IsDmg) return "自分用のダメージ";
                if (IsDmgA) return "自分用のダメージA";
                if (IsDmgB) return "自分用のダメージB";
                if (IsHeal) return "自分用の回復";
                if (IsSAvoid) return "自分用の封印";
                // Reached only when the base name was unknown, because empty, any, question and
                // random already returned above.
                return "broken cell kind.";
            }
            if (IsEnemyOnly)
            {
                if (IsSpecial) return "敵用の特殊";
                if (IsBuff) return "敵用の強化";
                if (IsCharaBuff) return "敵用の全属性強化";
                if (IsTribe) return "敵用の属性強化";
                if (IsGod) return "敵用の神強化";
                if (IsDemon) return "敵用の魔強化";
                if (IsDragon) return "敵用の竜強化";
                if (IsDmg) return "敵用のダメージ";
                if (IsDmgA) return "敵用のダメージA";
                if (IsDmgB) return "敵用のダメージB";
                if (IsHeal) return "敵用の回復";
                if (IsSAvoid) return "敵用の封印";
                return "broken cell kind.";
            }
            if (IsPrivate)
            {
                if (IsSpecial) return "専用の特殊";
                if (IsBuff) return "専用の強化";
                if (IsCharaBuff) return "専用の全属性強化";
                if (IsTribe) return "専用の属性強化";
                if (IsGod) return "専用の神強化";
                if (IsDemon) return "専用の魔強化";
                if (IsDragon) return "専用の竜強化";
                if (IsDmg) return "専用のダメージ";
                if (IsDmgA) return "専用のダメージA";
                if (IsDmgB) return "専用のダメージB";
                if (IsHeal) return "専用の回復";
                if (IsSAvoid) return "専用の封印";
                return "broken cell kind.";
            }
            if (IsPublic)
            {
                if (IsSpecial) return "共用の特殊";
                if (IsBuff) return "共用の強化";
                if (IsCharaBuff) return "共用の全属性強化";
                if (IsTribe) return "共用の属性強化";
                if (IsGod) return "共用の神強化";
                if (IsDemon) return "共用の魔強化";
                if (IsDragon) return "共用の竜強化";
                if (IsDmg) return "共用のダメージ";
                if (IsDmgA) return "共用のダメージA";
                if (IsDmgB) return "共用のダメージB";
                if (IsHeal) return "共用の回復";
                if (IsSAvoid) return "共用の封印";
                return "broken cell kind.";
            }

            if (IsSpecial) return "特殊";
            if (IsBuff) return "強化";
            if (IsCharaBuff) return "全属性強化";
            if (IsTribe) return "属性強化";
            if (IsGod) return "神強化";
            if (IsDemon) return "魔強化";
            if (IsDragon) return "竜強化";
            if (IsDmg) return "ダメージ";
            if (IsDmgA) return "ダメージA";
            if (IsDmgB) return "ダメージB";
            if (IsHeal) return "回復";
            if (IsSAvoid) return "封印";
            return "broken cell kind.";
        }

        /// <summary>
        /// Uses the same decision order as ToString but different wording for a target kind: any,
        /// private and unscoped kinds get their own labels, while the self, enemy and public labels
        /// match ToString.
        /// </summary>
        public string ToStringForCellTo()
        {
            if (IsEmpty) return "通常";
            if (IsAny) return "いずれかの";
            if (IsQuestion) return "「？」";
            if (IsRandom) return "いずれかの特殊";

            if (IsSelfOnly)
            {
                if (IsSpecial) return "自分用の特殊";
                if (IsBuff) return "自分用の強化";
                if (IsCharaBuff) return "自分用の全属性強化";
                if (IsTribe) return "自分用の属性強化";
                if (IsGod) return "自分用の神強化";
                if (IsDemon) return "自分用の魔強化";
                if (IsDragon) return "自分用の竜強化";
                if (IsDmg) return "自分用のダメージ";
                if (IsDmgA) return "自分用のダメージA";
                if (IsDmgB) return "自分用のダメージB";
                if (IsHeal) return "自分用の回復";
                if (IsSAvoid) return "自分用の封印";
                return "broken cell kind.";
            }
            if (IsEnemyOnly)
            {
                if (IsSpecial) return "敵用の特殊";
                if (IsBuff) return "敵用の強化";
                if (IsCharaBuff) return "敵用の全属性強化";
                if (IsTribe) return "敵用の属性強化";
                if (IsGod) return "敵用の神強化";
                if (IsDemon) return "敵用の魔強化";
                if (IsDragon) return "敵用の竜強化";
                if (IsDmg) return "敵用のダメージ";
                if (IsDmgA) return "敵用のダメージA";
                if (IsDmgB) return "敵用のダメージB";
                if (IsHeal) return "敵用の回復";
                if (IsSAvoid) return "敵用の封印";
                return "broken cell kind.";
            }
            if (IsPrivate)
            {
                if (IsSpecial) return "いずれかの専用の特殊";
                if (IsBuff) return "いずれかの専用の強化";
                if (IsCharaBuff) return "いずれかの専用の全属性強化";
                if (IsTribe) return "いずれかの専用の属性強化";
                if (IsGod) return "いずれかの専用の神強化";
                if (IsDemon) return "いずれかの専用の魔強化";
                if (IsDragon) return "いずれかの専用の竜強化";
                if (IsDmg) return "いずれかの専用のダメージ";
                if (IsDmgA) return "いずれかの専用のダメージA";
                if (IsDmgB) return "いずれかの専用のダメージB";
                if (IsHeal) return "いずれかの専用の回復";
                if (IsSAvoid) return "いずれかの専用の封印";
                return "broken cell kind.";
            }
            if (IsPublic)
            {
                if (IsSpecial) return "共用の特殊";
                if (IsBuff) return "共用の強化";
                if (IsCharaBuff) return "共用の全属性強化";
                if (IsTribe) return "共用の属性強化";
                if (IsGod) return "共用の神強化";
                if (IsDemon) return "共用の魔強化";
                if (IsDragon) return "共用の竜強化";
                if (IsDmg) return "共用のダメージ";
                if (IsDmgA) return "共用のダメージA";
                if (IsDmgB) return "共用のダメージB";
                if (IsHeal) return "共用の回復";
                if (IsSAvoid) return "共用の封印";
                return "broken cell kind.";
            }

            if (IsSpecial) return "いずれかの特殊";
            if (IsBuff) return "いずれかの強化";
            if (IsCharaBuff) return "いずれかの全属性強化";
            if (IsTribe) return "いずれかの属性強化";
            if (IsGod) return "いずれかの神強化";
            if (IsDemon) return "いずれかの魔強化";
            if (IsDragon) return "いずれかの竜強化";
            if (IsDmg) return "いずれかのダメージ";
            if (IsDmgA) return "いずれかのダメージA";
            if (IsDmgB) return "いずれかのダメージB";
            if (IsHeal) return "いずれかの回復";
            if (IsSAvoid) return "いずれかの封印";
            return "broken cell kind.";
        }

        /// <summary>
        /// Random kinds defer to GetRandomCellKind. The generic special, buff, tribe and dmg kinds
        /// are refused with a logged error and a null result, so callers must handle null. Empty,
        /// question and already scoped self, enemy or public kinds are returned unchanged, and only
        /// private and unscoped kinds get a scope chosen below.
        /// </summary>
        public CellKind GetFinalCellKind(ICell targetCell, Region skillRegion, RandomSeed randomSeed)
        {
            if (this.IsRandom)
                return this.GetRandomCellKind(targetCell, skillRegion, randomSeed);

            if (this.IsSpecial || this.IsBuff || this.IsTribe || this.IsDmg)
            {
                UnityEngine.Debug.LogError("do not use these parameters.");
                return null;
            }

            if (this.IsEmpty || this.IsQuestion || this.IsSelfOnly || this.IsEnemyOnly || this.IsPublic)
                return this;

            // True when the cell already carries the same tribe bonus or special type that this
            // kind would set; a match lets the cell's current owner steer the scope instead of a
            // plain random pick.
            bool requireOwnerCheck = (targetCell.TribeBonus == Tribe.ALL && this.IsCharaBuff)
            || (targetCell.TribeBonus == Tribe.GOD && this.IsGod)
            || (targetCell.TribeBonus == Tribe.DEMON && this.IsDemon)
            || (targetCell.TribeBonus == Tribe.DRAGON && this.IsDragon)
            || (targetCell.SpecialCellType == SpecialCellType.DMG_A && this.IsDmgA)
            || (targetCell.SpecialCellType == SpecialCellType.DMG_B && this.IsDmgB)
            || (targetCell.SpecialCellType == SpecialCellType.HEAL && this.IsHeal)
            || (targetCell.SpecialCellType == SpecialCellType.SAVOID && this.IsSAvoid);

            var owner = requireOwnerCheck;
            // Next(0, 2) yields 0 or 1 and Next(0, 3) yields 0, 1 or 2, so each branch below
            // covers every outcome.
            var random = new System.Random(randomSeed.Seed);

            string initstr = String.Empty;

            // Private kinds only ever become _self or _enemy. With a match and a single owner the
            // owner is flipped: a matching heal cell owned by a region other than skillRegion
            // turns "heal_private" into "heal_self", and one owned by skillRegion turns it into
            // "heal_enemy". Otherwise the choice is 50/50.
            if (this.IsPrivate)
            {
                string regionstr = (owner && targetCell.SpecialCellOwner != Region.BOTH)
                    ? ((targetCell.SpecialCellOwner != skillRegion) ? "_self" : "_enemy")
                    : ((random.Next(0, 2) != 0) ? "_enemy" : "_self");
                // InitStr still holds "_private", so the replace swaps in the chosen scope; for
                // example "god_private" becomes "god_enemy".
                initstr = this.InitStr.Replace("_private", regionstr);
            }
            else
            {
                // Unscoped kinds with no match get self, enemy or public, each with one chance in
                // three.
                string regionstr = string.Empty;
                if (owner == false)
                {
                    switch (random.Next(0, 3))
                    {
                        case 0:
                            regionstr = "_self";
                            break;
                        case 1:
                            regionstr = "_enemy";
                            break;
                        case 2:
                            regionstr = "_public";
                            break;
                    }
                }
                else
                {
                    // With a match and a single owner, an owner other than skillRegion gives
                    // public or self, and an owner equal to skillRegion gives public or enemy,
                    // each 50/50. An owner of BOTH gives enemy or self.
                    regionstr = (targetCell.SpecialCellOwner != Region.BOTH)
                        ? ((targetCell.SpecialCellOwner != skillRegion) ? ((random.Next(0, 2) != 0) ? "_public" : "_self") : ((random.Next(0, 2) != 0) ? "_public" : "_enemy"))
                        : ((random.Next(0, 2) != 0) ? "_enemy" : "_self");
                }
                // Unscoped kinds have no suffix in InitStr, so appending works; for example "dmgB"
                // plus "_public" gives "dmgB_public".
                initstr = this.InitStr + regionstr;
            }

            // The constructor reparses the built string, so the result carries the matching base
            // and scope flags.
            return new CellKind(initstr);
        }

        /// <summary>
        /// Collects every concrete kind that differs from what the cell already has and picks one
        /// uniformly. Unscoped candidates are added only if the cell's owner isn't BOTH, _self
        /// candidates only if the owner isn't skillRegion, and _enemy candidates only if it isn't
        /// skillRegion.InvertRegion(). Within each group the cell's current tribe and special type
        /// are skipped, so a cell with Tribe.GOD and no special type adds seven entries per group.
        /// </summary>
        public CellKind GetRandomCellKind(ICell targetCell, Region skillRegion, RandomSeed randomSeed)
        {
            List<string> initStrCanditates = new List<string>();

            if (targetCell.SpecialCellOwner != Region.BOTH)
            {
                if (targetCell.TribeBonus != Tribe.GOD) initStrCanditates.Add("god");
                if (targetCell.TribeBonus != Tribe.DEMON) initStrCanditates.Add("demon");
                if (targetCell.TribeBonus != Tribe.DRAGON) initStrCanditates.Add("dragon");
                if (targetCell.TribeBonus != Tribe.ALL) initStrCanditates.Add("charabuff");
                if (targetCell.SpecialCellType != SpecialCellType.DMG_A) initStrCanditates.Add("dmgA");
                if (targetCell.SpecialCellType != SpecialCellType.DMG_B) initStrCanditates.Add("dmgB");
                if (targetCell.SpecialCellType != SpecialCellType.HEAL) initStrCanditates.Add("heal");
                if (targetCell.SpecialCellType != SpecialCellType.SAVOID) initStrCanditates.Add("savoid");
            }

            if (targetCell.SpecialCellOwner != skillRegion)
            {
                if (targetCell.TribeBonus != Tribe.GOD) initStrCanditates.Add("god_self");
                if (targetCell.TribeBonus != Tribe.DEMON) initStrCanditates.Add("demon_self");
                if (targetCell.TribeBonus != Tribe.DRAGON) initStrCanditates.Add("dragon_self");
                if (targetCell.TribeBonus != Tribe.ALL) initStrCanditates.Add("charabuff_self");
                if (targetCell.SpecialCellType != SpecialCellType.DMG_A) initStrCanditates.Add("dmgA_self");
                if (targetCell.SpecialCellType != SpecialCellType.DMG_B) initStrCanditates.Add("dmgB_self");
                if (targetCell.SpecialCellType != SpecialCellType.HEAL) initStrCanditates.Add("heal_self");
                if (targetCell.SpecialCellType != SpecialCellType.SAVOID) initStrCanditates.Add("savoid_self");
            }

            if (targetCell.SpecialCellOwner != skillRegion.InvertRegion())
            {
                if (targetCell.TribeBonus != Tribe.GOD) initStrCanditates.Add("god_enemy");
                if (targetCell.TribeBonus != Tribe.DEMON) initStrCanditates.Add("demon_enemy");
                if (targetCell.TribeBonus != Tribe.DRAGON) initStrCanditates.Add("dragon_enemy");
                if (targetCell.TribeBonus != Tribe.ALL) initStrCanditates.Add("charabuff_enemy");
                if (targetCell.SpecialCellType != SpecialCellType.DMG_A) initStrCanditates.Add("dmgA_enemy");
                if (targetCell.SpecialCellType != SpecialCellType.DMG_B) initStrCanditates.Add("dmgB_enemy");
                if (targetCell.SpecialCellType != SpecialCellType.HEAL) initStrCanditates.Add("heal_enemy");
                if (targetCell.SpecialCellType != SpecialCellType.SAVOID) initStrCanditates.Add("savoid_enemy");
            }

            // Question is offered once, without a scope, unless the cell is already a question
            // cell.
            if (targetCell.SpecialCellType != SpecialCellType.QUESTION)
                initStrCanditates.Add("question");

            // The same seed and the same candidate list give the same pick; the upper bound of
            // Next is exclusive, so every index in the list can be chosen.
            System.Random random = new System.Random(randomSeed.Seed);
            var selected = random.Next(0, initStrCanditates.Count);

            return new CellKind(initStrCanditates[selected]);
        }
    }
}
