/*
 * Describes one board cell in abstract form: position, region, card contents and cell markers are
 * left to subclasses, while the shared code here edits and tests the cell's bonus state. Through
 * these setters a cell carries either a tribe bonus or a special cell type, each with an owning
 * region. IsMatch reads that state to decide whether an empty cell qualifies as a target for a
 * given CellKind and the region of the skill's user.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Battles.Models
{
    public abstract class AbstractBoardCell : ICell, ILocation
    {
        /// <summary>
        /// 列。
        /// </summary>
        public abstract int Col { get; }

        /// <summary>
        /// 行。
        /// </summary>
        public abstract int Row { get; }

        /// <summary>
        /// 座標。
        /// </summary>
        public abstract ILocation Location { get; }

        /// <summary>
        /// 領域。
        /// </summary>
        public abstract Region Region { get; }

        /// <summary>
        /// BUFFが付与されているかどうか。
        /// </summary>
        public abstract bool IsBuffCell { get; }

        /// <summary>
        /// Damageが付与されているかどうか。
        /// </summary>
        public abstract bool IsDmgCell { get; }

        /// <summary>
        /// Recoverが付与されているかどうか。
        /// </summary>
        public abstract bool IsHealCell { get; }

        /// <summary>
        /// Avoidが付与されているかどうか。
        /// </summary>
        public abstract bool IsSAvoidCell { get; }

        /// <summary>
        /// Questionが付与されているかどうか。
        /// </summary>
        public abstract bool IsQuestionCell { get; }

        /// <summary>
        /// このセルに置かれているカード。
        /// Qmarkが置かれている場合は、null。
        /// </summary>
        public abstract ICard Card { get; }

        /// <summary>
        /// このセルに置かれているカードのID。
        /// 置かれていない時は、NO_CARD_ID で返却する。
        /// 
        /// つまり、「this.CardID != NO_CARD_ID」はカードが置かれていれば true。
        /// </summary>
        public abstract string CardID { get; }

        /// <summary>
        /// カードが置かれているかどうか。
        /// </summary>
        public abstract bool HasCard { get; }

        /// <summary>
        /// 特殊セルも含めて空き House かどうかを返します
        /// </summary>
        public abstract bool IsEmpty { get; }

        /// <summary>
        /// 四隅の Cell かどうかを返します
        /// </summary>
        public abstract bool IsCorner { get; }

        /// <summary>
        /// エディタのみ使用されます
        /// 指定しない場合(-1なり)はランダムに配置
        /// </summary>
        public abstract int PresetCharacterIndex { get; set; }

        public abstract Tribe CardTribe { get; }

        protected AbstractBoardCell() { }

        public abstract void RegisterCard(ICard card);

        /// <summary>
        /// ボードに置かれているカードのモデル参照をアップデートする
        /// </summary>
        public abstract void FixReference(IEnumerable<ICard> allCards);

        /// <summary>
        /// 種族Bonus。
        /// </summary>
        public abstract Tribe TribeBonus { get; set; }

        /// <summary>
        /// SpecialCell の種類。
        /// </summary>
        public abstract SpecialCellType SpecialCellType { get; set; }

        /// <summary>
        /// SpecialCell のオーナー。
        /// </summary>
        public abstract Region SpecialCellOwner { get; set; }

        /// <summary>
        /// 種族ボーナスマスを付与します。
        /// 付与する種族ボーナスマスの種類・オーナーを渡してください。
        /// </summary>
        public void ChangeTribeBonus(Tribe tribe, BraleZo.ReversiD.Common.Region owner)
        {
            // Setting a tribe bonus clears any special cell type, so the two markers exclude each
            // other.
            TribeBonus = tribe;
            SpecialCellType = SpecialCellType.UNKNOWN;
            SpecialCellOwner = owner;
        }

        /// <summary>
        /// 特殊マスを付与します。
        /// 付与する特殊マスの種類・オーナーを渡してください。
        /// </summary>
        public void ChangeSpecialCellType(SpecialCellType special, BraleZo.ReversiD.Common.Region owner)
        {
            // The reverse of ChangeTribeBonus: the tribe bonus is cleared so only the special type
            // remains.
            TribeBonus = Tribe.UNKNOWN;
            SpecialCellType = special;
            SpecialCellOwner = owner;
        }

        /// <summary>
        /// TribeBonus を予約語の UNKNOWN 、SpecialCellType を予約語の UNKNOWN にセットする
        /// </summary>
        public void RemoveTribeBonusAndSpeciaCellType()
        {
            TribeBonus = Tribe.UNKNOWN;
            SpecialCellType = SpecialCellType.UNKNOWN;
            // With no marker left the owner returns to BOTH, the value IsMatch treats as a public
            // cell.
            SpecialCellOwner = Region.BOTH;
        }

        /// <summary>
        /// 現在の状態が指定された条件と一致しているかを調べる。
        /// 可読性の向上のためにこのメソッドを設ける。
        /// </summary>
        /// <param name="kind">調べるの条件。</param>
        /// <param name="skillRegion">スキル発動者の領域。</param>
        /// <returns>条件に一致している場合はtrue、一致していない場合はfalse。</returns>
        public bool IsMatch(CellKind kind, Region skillRegion)
        {
            // Only empty cells can match; after that Any accepts every empty cell and Random
            // rejects all of them.
            if (!IsEmpty) return false;
            if (kind.IsAny) return true;
            if (kind.IsRandom) return false;
            // The Empty kind rejects a buff cell or any cell carrying a special type, but still
            // falls through to the owner and type checks below.
            if (kind.IsEmpty) { if (IsBuffCell || SpecialCellType != SpecialCellType.UNKNOWN) return false; }
            // Only the first owner filter set on the kind applies: self needs the skill user's
            // region, enemy its inverse, private BLACK or WHITE, public BOTH.
            if (kind.IsSelfOnly) { if (skillRegion != SpecialCellOwner) return false; }
            else if (kind.IsEnemyOnly) { if (BattleUtils.InvertRegion(skillRegion) != SpecialCellOwner) return false; }
            else if (kind.IsPrivate) { if (SpecialCellOwner != Region.BLACK && SpecialCellOwner != Region.WHITE) return false; }
            else if (kind.IsPublic) { if (SpecialCellOwner != Region.BOTH) return false; }

            // The first type flag set on the kind decides the result, and a kind with no type flag
            // passes. Example: a kind with IsEnemyOnly and IsDmgA used by a BLACK skill matches
            // only an empty cell owned by the inverse of BLACK whose SpecialCellType is DMG_A;
            // IsTribe accepts a GOD, DEMON or DRAGON bonus but not ALL, which IsCharaBuff covers.
            return
            (
            kind.IsSpecial ? IsBuffCell || IsDmgCell || IsHealCell || IsSAvoidCell || IsQuestionCell :
            kind.IsBuff ? IsBuffCell :
            kind.IsCharaBuff ? TribeBonus == Tribe.ALL :
            kind.IsTribe ? TribeBonus == Tribe.GOD || TribeBonus == Tribe.DEMON || TribeBonus == Tribe.DRAGON :
            kind.IsGod ? TribeBonus == Tribe.GOD :
            kind.IsDemon ? TribeBonus == Tribe.DEMON :
            kind.IsDragon ? TribeBonus == Tribe.DRAGON :
            kind.IsDmg ? IsDmgCell :
            kind.IsDmgA ? SpecialCellType == SpecialCellType.DMG_A :
            kind.IsDmgB ? SpecialCellType == SpecialCellType.DMG_B :
            kind.IsHeal ? IsHealCell :
            kind.IsSAvoid ? IsSAvoidCell :
            kind.IsQuestion ? IsQuestionCell :
            true);
        }
    }
}
