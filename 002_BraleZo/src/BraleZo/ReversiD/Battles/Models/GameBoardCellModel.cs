/*
 * Represents one board cell: its owner region, its position, an optional card, and either a tribe
 * bonus or a special cell type with that effect's owner. Changing the region through the Region
 * setter discards the card, so constructors set Region before Card. IsMatch is a filter for skill
 * targeting: it accepts only empty cells, applies an ownership rule, then a cell-type rule. Clone
 * passes the card through unchanged, and FixReference can later rebind it to a matching instance
 * from a card list. Equality and hashing are based on position and tribe bonus, and Equals also
 * compares region and card.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace BraleZo.ReversiD.Battles.Models
{
    public class GameBoardCellModel : ICell, ILocation
    {
        // 盤面上、まだ誰も配置をしていないセルの生成に使用します
        public static readonly string NO_CARD_CELL_ID = "NO_CARD_CELL_ID";

        /// <summary>
        /// セルの表記
        /// </summary>
        /// <returns>セルの表記</returns>
        public override string ToString()
        {
            return string.Format(
                "GameBoardCellModel ({0},{1}) {2} tribeBonus:{3} cardID:{4} isCorner:{5}",
                Col, Row, Region, TribeBonus, CardID, IsCorner);
        }
        
        /// <summary>
        /// Checks for a card before checking emptiness, so a card ID is shown even when Region is
        /// UNKNOWN.
        /// </summary>
        public virtual string ToDebugString2()
        {
            return HasCard ? CardID : IsEmpty ? "・" : BattleUtils.RegionToSymbol(Region);
        }

        /// <summary>
        /// Shows the first of these that applies: tribe bonus, then special type, then the empty
        /// marker, then the region symbol; the card is never shown.
        /// </summary>
        public virtual string ToDebugString()
        {
            return TribeBonus != Tribe.UNKNOWN ? BattleUtils.TribeToSymbol(TribeBonus) :
                SpecialCellType != SpecialCellType.UNKNOWN ? BattleUtils.SpecialToSymbol(SpecialCellType) :
                IsEmpty ? "･" : BattleUtils.RegionToSymbol(Region);
        }

        /// <summary>
        /// The clone gets its own Location built from Col and Row, but the card is passed as is, so
        /// both cells refer to the same card until FixReference rebinds it.
        /// </summary>
        public virtual GameBoardCellModel Clone()
        {
            return new GameBoardCellModel(
                region: Region, col: Col, row: Row,
                tribeBonus: TribeBonus,
                card: Card,
                isCorner: IsCorner,
                specialCellType: SpecialCellType, specialCellOwner: SpecialCellOwner,
                presetCharacterIndex: PresetCharacterIndex);
        }

        /// <summary>
        /// Replaces Card with the element of allCards that has the same UqId. If there is no match,
        /// the previous card is put back. A cell with no card is left untouched.
        /// </summary>
        public void FixReference(IEnumerable<ICard> allCards)
        {
            if (Card != null)
            {
                var current = Card;
                // The assignment runs inside the condition, so Card is briefly null on a miss; the
                // saved value in current is what restores it.
                if ((Card = allCards.FirstOrDefault(card => card.UqId == current.UqId)) == null)
                {
                    Card = current; // ゲストカードとか
                }
            }
        }

        public GameBoardCellModel(Region region, int col, int row,
            Tribe tribeBonus = Tribe.UNKNOWN,
            ICard card = null, bool isCorner = false,
            SpecialCellType specialCellType = SpecialCellType.UNKNOWN,
            Region specialCellOwner = Region.BOTH,
            int presetCharacterIndex = 0)
        {
            // Region is assigned before Card on purpose: when the value differs from the field's
            // default, the setter nulls Card, and that would wipe a card assigned earlier.
            Region = region;
            TribeBonus = tribeBonus;
            Card = card;
            Location = new Location(col, row);
            IsCorner = isCorner;
            SpecialCellType = specialCellType;
            SpecialCellOwner = specialCellOwner;
            PresetCharacterIndex = presetCharacterIndex;
        }

        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="region"></param>
        /// <param name="location"></param>
        [JsonConstructor]
        public GameBoardCellModel(
            Region region,
            ILocation location,
            bool isCorner,
            Tribe tribeBonus,
            ICard card,
            SpecialCellType specialCellType,
            Region specialCellOwner,
            int presetCharacterIndex)
        {
            // Same ordering rule as the other constructor, so a deserialized card survives the
            // Region assignment.
            Region = region;
            TribeBonus = tribeBonus;
            Card = card;
            Location = location;
            IsCorner = isCorner;

            SpecialCellType = specialCellType;
            SpecialCellOwner = specialCellOwner;
            PresetCharacterIndex = presetCharacterIndex;
        }

        /// <summary>
        /// 場所
        /// </summary>
        public ILocation Location { get; protected set; }

        public bool IsCorner { get; set; }

        /// <summary>
        /// col
        /// </summary>
        [JsonIgnore]
        public int Col { get { return Location.Col; } }

        /// <summary>
        /// row
        /// </summary>
        [JsonIgnore]
        public int Row { get { return Location.Row; } }

        /// <summary>
        /// セルが持つ、属性ボーナスの効果
        /// TribeBonusとSpecialCellTypeは同時には存在しない
        /// </summary>
        /// <returns>ボーナスを与える属性。もたない場合はUNKNOWN</returns>
        public Tribe TribeBonus { get; internal set; }

        /// <summary>
        /// セルが割り当てられた特殊セル種
        /// </summary>
        public SpecialCellType SpecialCellType { get; set; }

        /// <summary>
        /// 特殊セルを所持している場合、そのオーナー
        /// </summary>
        public Region SpecialCellOwner { get; set; }

        /// <summary>
        /// 属性ボーナスセルかどうか 
        /// </summary>
        [JsonIgnore]
        public bool IsBuffCell { get { return TribeBonus != Tribe.UNKNOWN; } }

        /// <summary>
        /// ダメージセルかどうか
        /// 絶対数のダメージセルだけを指す
        /// 割合ダメージセルは、ステータスのパーセントによって変動するのでこのプロパティでは判定できない
        /// </summary>
        [JsonIgnore]
        public bool IsDmgCell { get { return SpecialCellType == SpecialCellType.DMG_A || SpecialCellType == SpecialCellType.DMG_B; } }

        /// <summary>
        /// 回復セルかどうか
        /// </summary>
        [JsonIgnore]
        public bool IsHealCell { get { return SpecialCellType == SpecialCellType.HEAL; } }

        /// <summary>
        /// スキル回避セルかどうか
        /// </summary>
        [JsonIgnore]
        public bool IsSAvoidCell { get { return SpecialCellType == SpecialCellType.SAVOID; } }

        /// <summary>
        /// ランダムセルかどうか
        /// </summary>
        [JsonIgnore]
        public bool IsQuestionCell { get { return SpecialCellType == SpecialCellType.QUESTION; } }

        /// <summary>
        /// 預けられたCharacterの一意のインデックス
        /// </summary>
        public int PresetCharacterIndex { get; set; }

        /// <summary>
        /// 特殊セル種の割り当て
        /// </summary>
        /// <param name="special"></param>
        public void ChangeSpecialCellType(SpecialCellType special, Region owner)
        {
            SpecialCellType = special;
            TribeBonus = Tribe.UNKNOWN;
            SpecialCellOwner = owner;
        }

        /// <summary>
        /// 属性ボーナスセルの割り当て
        /// </summary>
        /// <param name="tribe"></param>
        public void ChangeTribeBonus(Tribe tribe, Region owner)
        {
            TribeBonus = tribe;
            SpecialCellType = SpecialCellType.UNKNOWN;
            SpecialCellOwner = owner;
        }

        public void RemoveTribeBonusAndSpeciaCellType()
        {
            TribeBonus = Tribe.UNKNOWN;
            SpecialCellType = SpecialCellType.UNKNOWN;
            SpecialCellOwner = Region.BOTH;
        }



        /// <summary>
        /// セル検索：指定されたセル種にマッチするかどうか
        /// </summary>
        /// <param name="kind">セル指定</param>
        /// <param name="skillRegion">スキル発動側の陣営</param>
        /// <returns>条件を満たすセルかどうか</returns>
        public virtual bool IsMatch(CellKind kind, Region skillRegion)
        {
            // Only cells whose Region is UNKNOWN can match, so occupied cells never count as
            // targets, whatever their bonus.
            if (!IsEmpty) return false; // 石が置いてある場所は検索対象外
            // Any accepts every empty cell, skipping the bonus and ownership checks below.
            if (kind.IsAny) return true;
            if (kind.IsRandom) return false; // Stone決定判定はここではやらんよ。 

            // 検索指定に相反する条件は不適切
            if (kind.IsEmpty) if (IsBuffCell || SpecialCellType != SpecialCellType.UNKNOWN) return false;
            // Only one of these ownership rules applies, checked in this order. For example, with
            // skillRegion BLACK, SelfOnly needs owner BLACK, EnemyOnly needs whatever InvertRegion
            // returns for BLACK, Private needs BLACK or WHITE, and Public needs BOTH.
            if (kind.IsSelfOnly) {
                if (skillRegion != SpecialCellOwner) return false;
            } else if (kind.IsEnemyOnly) {
                if (BattleUtils.InvertRegion(skillRegion) != SpecialCellOwner) return false;
            } else if (kind.IsPrivate) {
                if (SpecialCellOwner != Region.BLACK && SpecialCellOwner != Region.WHITE) return false;
            } else if (kind.IsPublic) {
                if (SpecialCellOwner != Region.BOTH) return false;
            }

            // The first type flag that is set decides the result. Special also counts tribe-bonus
            // cells, while Tribe counts only GOD, DEMON and DRAGON and leaves out ALL, which
            // CharaBuff covers.
            if (kind.IsSpecial) return IsBuffCell || IsDmgCell || IsHealCell || IsSAvoidCell || IsQuestionCell;
            if (kind.IsBuff) return IsBuffCell;
            if (kind.IsCharaBuff) return TribeBonus == Tribe.ALL;
            if (kind.IsTribe) return TribeBonus == Tribe.GOD || TribeBonus == Tribe.DEMON || TribeBonus == Tribe.DRAGON;
            if (kind.IsGod) return TribeBonus == Tribe.GOD;
            if (kind.IsDemon) return TribeBonus == Tribe.DEMON;
            if (kind.IsDragon) return TribeBonus == Tribe.DRAGON;
            if (kind.IsDmg) return IsDmgCell;
            if (kind.IsDmgA) return SpecialCellType == SpecialCellType.DMG_A;
            if (kind.IsDmgB) return SpecialCellType == SpecialCellType.DMG_B;
            if (kind.IsHeal) return IsHealCell;
            if (kind.IsSAvoid) return IsSAvoidCell;
            if (kind.IsQuestion) return IsQuestionCell;

            // A kind with no type flag, such as plain Empty or an ownership-only kind, matches
            // every empty cell that passed the filters above.
            return true;
        }

        /// <summary>
        /// Emptiness depends only on Region. RegisterCard can still attach a card to an empty cell.
        /// </summary>
        [JsonIgnore]
        public bool IsEmpty { get { return Region == Region.UNKNOWN; } }

        /// <summary>
        /// Assigning a different region drops the card, while reassigning the same region keeps it.
        /// The setter is internal, so only this assembly can change the owner.
        /// </summary>
        public virtual Region Region
        {
            get { return region; }
            internal set
            {
                if (region == value) return;

                region = value;
                Card = null;
            }
        }

        /// <summary>
        /// Starts at the enum default, which decides whether the first Region assignment in a
        /// constructor triggers the card reset.
        /// </summary>
        private Region region;

        /// <summary>
        /// このセル上で起こされたカードの効果を登録する。
        /// </summary>
        /// <param name="card"></param>
        public virtual void RegisterCard(ICard card)
        {
            // Replaces any existing card without touching Region, so callers that also change the
            // owner must set Region first or the new card will be cleared.
            Card = card;
        }

        /// <summary>
        /// このセル上で起こされたカードの効果があれば、それを返却する
        /// </summary>
        /// <returns></returns>
        public ICard Card { get; private set; }

        /// <summary>
        /// カードが置かれているか
        /// </summary>
        [JsonIgnore]
        public bool HasCard { get { return Card != null; } }

        /// <summary>
        /// このセルにカードが配置されている場合は、getだけはできる。
        /// </summary>
        [JsonIgnore]
        public string CardID { get { return HasCard ? Card.Id : NO_CARD_CELL_ID; } }

        /// <summary>
        /// カードの属性 存在しない場合はUNKNOWN
        /// </summary>
        [JsonIgnore]
        public Tribe CardTribe { get { return HasCard ? Card.Tribe : Tribe.UNKNOWN; } }

        /// <summary>
        /// このセルに配置されているカードのユニークID
        /// </summary>
        [JsonIgnore]
        public string CardUqID { get { return HasCard ? Card.UqId : NO_CARD_CELL_ID; } }

        /// <summary>
        /// Uses only Col, Row and TribeBonus, all of which Equals also compares, so equal cells
        /// hash alike. For example, Col 2, Row 3 and a bonus that casts to 0 give 17×25=425, then
        /// ×26=11050, then ×23=254150.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * (23 + Col);
            hash = hash * (23 + Row);
            hash = hash * (23 + ((int)TribeBonus).GetHashCode());
            return hash;
        }

        /// <summary>
        /// Region, position and tribe bonus must match. SpecialCellType, SpecialCellOwner, IsCorner
        /// and PresetCharacterIndex are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            var other = obj as GameBoardCellModel;
            if (other == null) return false;
            var result = (other.Region == region && other.Col == Col && other.Row == Row && other.TribeBonus == TribeBonus);
            if (!result) return false;
            // When the other cell has a card, the result comes from that card's Equals applied to
            // this cell's card, which may be null.
            if (other.HasCard) {
                return other.Card.Equals(Card);//同じ位置でCardIDが同じ=IsSameCell?
            }
            // Reached only when the other cell has no card, so the cells are equal only if this
            // one has none either.
            return (other.HasCard == HasCard);
        }


    }
}
