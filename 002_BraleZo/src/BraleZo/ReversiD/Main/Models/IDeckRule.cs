using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// Battle rule for decks: deck cost, an official flag, a target deck master and a master state
    /// check.
    /// </summary>
    public interface IDeckRule : IBattleRule
    {
        int DeckCost { get; }
        bool IsOfficialRule { get; }
        DeckMaster TargetDeckMaster { get; }
        bool IsExistAnyDeckMasterState { get; }
    }
}
