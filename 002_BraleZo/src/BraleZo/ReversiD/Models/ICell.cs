/*
 * Contract for one board square. It is an ILocation and also exposes a separate Location. It
 * carries an owning region, a tribe bonus and a special cell type, each with an owner, and holds a
 * single Card. Its card references can be re-linked from a full card set, as on IBackStage.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Models
{
    public interface ICell : ILocation
    {
        ILocation Location { get; }

        Region Region { get; }

        Tribe TribeBonus { get; }

        SpecialCellType SpecialCellType { get; }

        Region SpecialCellOwner { get; }

        bool IsBuffCell { get; }

        bool IsDmgCell  { get; }

        bool IsHealCell  { get; }

        bool IsQuestionCell  { get; }

        ICard Card { get; }

        string CardID { get; }

        Tribe CardTribe { get; }

        bool HasCard { get; }

        bool IsEmpty { get; }

        bool IsCorner { get; }

        int PresetCharacterIndex { get; set; }

        void RegisterCard(ICard card);

        void FixReference(IEnumerable<ICard> allCards);

        void ChangeTribeBonus(Tribe tribe, Region owner);

        void ChangeSpecialCellType(SpecialCellType special, Region owner);

        /// <summary>
        /// Clears both the tribe bonus and the special type in one call, undoing the two Change
        /// methods together.
        /// </summary>
        void RemoveTribeBonusAndSpeciaCellType();

        /// <summary>
        /// Tests the cell against a CellKind as seen from the skill's region.
        /// </summary>
        bool IsMatch(CellKind kind, Region skillRegion);
    }
}
