/*
 * The current sort among a list of choices, with a default, a key for storing it and a call to
 * restore it.
 */
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models
{
    public interface ICardSortInfo
    {
        string PersistantKey { get; }
        List<CardSort> List { get; }
        CardSort DefaultCardSort { get; }
        CardSort CardSort { get; set; }
        void RestoreCardSort();
    }
}
