/*
 * Contract for one side's deck. It tracks total and current HP, with a flag for expanded total HP,
 * and owns a back stage and a leader card. It exposes its card list, can initialise its back stage
 * and can draw a replacement card.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Models
{
    public interface IDeck
    {
        int TotalHP { get; }

        int CurrentHP { get; set; }

        bool IsExpandedTotalHP { get; }

        bool IsEmpty { get; }

        IBackStage BackStage { get; }

        ICard Leader { get; }

        List<ICard> Cards { get; set; }

        List<ICard> AllCards { get; }

        Region Region { get; }

        void InitializeBackStage();

        ICard RemoveThenDrawOne();
    }
}
