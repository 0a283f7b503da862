/*
 * Enumerable collection of cards with a count, access by index, and lookups by unique id or tribe;
 * CopyMasterCards returns a dictionary keyed by string.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public interface ICardBox : IEnumerable
    {
        IEnumerable<ImmutableCardModel> Cards { get; }
        int Count { get; }
        ImmutableCardModel this[int index] { get; }
        bool ExistTargetTribe(Tribe tribe);
        bool ContainsByUqId(string uqId);
        int SearchIndexByUqId(string uqId);
        Dictionary<string, ImmutableCardModel> CopyMasterCards();
    }
}
