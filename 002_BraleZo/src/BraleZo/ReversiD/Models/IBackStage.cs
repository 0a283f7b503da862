/*
 * Contract for a side's back-stage card area. It holds all entries and the current ones, tracks
 * selection, lock and modified state, and adds, removes and submits cards either as instances or
 * by unique id string. It can also clone itself, export entries to a SimpleJSON array and re-link
 * its cards against a full card set.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace BraleZo.ReversiD.Models
{
    public interface IBackStage
    {
        List<ICard> AllEntries { get; }

        List<ICard> Entries { get; }

        bool IsEmptyEntries { get; }

        bool IsLocked { get; }

        bool IsModified { get; }

        int SelectedIndex { get; set; }

        int EmptySlot { get; }

        ICard LastSubmit { get; }

        ICard LastAdded { get; }

        bool HasAura { get; }

        bool IsEntried(string cardUqId);

        ICard Add(ICard card);

        void Remove(ICard card);

        /// <summary>
        /// Removal by unique id string, the same key that IsEntried and GetCardByUqId take.
        /// </summary>
        void Remove(string cardUqId);

        void Submit(ICard card);

        ICard GetCardByUqId(string cardUqId);

        void ForceSelectCard(ICard card);

        void RemoveAll();

        IBackStage Clone();

        SimpleJSON.JSONArray ToJSON_simple();

        ICard ForceSubmit(int index);

        void FixReference(IEnumerable<ICard> allCards);
    }
}
