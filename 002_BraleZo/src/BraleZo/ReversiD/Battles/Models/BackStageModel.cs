/*
 * Concrete back stage that adds JSON deserialization, cloning and reference repair to
 * AbstractBackStage. Clone gives the copy its own card objects and slot array, and FixReference
 * later swaps cards for instances from a shared card set matched by UqId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using UnityEngine;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Battles.Models
{
    public class BackStageModel : AbstractBackStage
    {
        public BackStageModel() { }

        //デシリアライズ用コンストラクタ
        [JsonConstructor]
        public BackStageModel(List<ICard> allEntries, int lastSubmitIndex, int selectedIndex, ICard lastSubmit, ICard lastAdded, List<ICard> lockedCards, bool[] slots)
        {
            // The base constructor has already run RemoveAll; each value passed here replaces
            // those defaults, nulls included.
            AllEntries = allEntries;
            LastSubmitIndex = lastSubmitIndex;
            SelectedIndex = selectedIndex;
            LastSubmit = lastSubmit;
            LastAdded = lastAdded;
            LockedCards = lockedCards;
            Slots = slots;
        }

        /// <summary>
        /// Hides the base ToJSON_simple and returns a list instead of a JSONArray, so which one
        /// runs depends on the reference's static type; null entries are logged and skipped.
        /// </summary>
        public List<JSONClass> ToJSON_simple() {
            if (AllEntries.Any(card => card == null)) Debug.LogWarning("WHY null ????????");
            return AllEntries.Where(card => card != null).Select(card => card.ToJSON_simple()).ToList();
        }

        public void DumpEntries(string mes = "")
        {
            mes += "\n";
            AllEntries.ForEach(card => mes += string.Format("\t{0}({1})\n", card, card.UqId));
            Debug.Log(mes);
        }

        public override IBackStage Clone()
        {
            BackStageModel backStage = new BackStageModel();
            backStage.AllEntries = new List<ICard>(AllEntries.Select(card => card != null ? card.Clone() : null));
            backStage.LastSubmitIndex = LastSubmitIndex;
            backStage.SelectedIndex = SelectedIndex;
            if (LastSubmit != null) backStage.LastSubmit = LastSubmit.Clone();
            // LastAdded is pointed at the cloned entry with the same UqId so it stays one of the
            // copy's cards, or null if that card has left the stage; LockedCards below keeps the
            // original card objects.
            if (LastAdded != null) backStage.LastAdded = backStage.AllEntries.FirstOrDefault(card => card != null && card.UqId == LastAdded.UqId);
            if (LockedCards != null) backStage.LockedCards = new List<ICard>(LockedCards);
            backStage.Slots = new bool[ENTRY_SIZE];
            Slots.CopyTo(backStage.Slots, 0);
            return backStage;
        }

        public override void FixReference(IEnumerable<ICard> allCards)
        {
            // Each entry is swapped for the first card in allCards sharing its UqId, keeping the
            // old object when none matches; LastAdded, LastSubmit and LockedCards are matched the
            // same way.
            if (AllEntries != null) AllEntries = AllEntries.Select(card => allCards.FirstOrDefault(c => c.UqId == card.UqId) ?? card).Cast<ICard>().ToList();
            allCards.ToList().ForEach(c => {
                if (LastAdded != null && c.UqId == LastAdded.UqId) LastAdded = c;
                if (LastSubmit != null && c.UqId == LastSubmit.UqId) LastSubmit = c;
            });
            if (LockedCards != null) LockedCards = LockedCards.Select(card => allCards.FirstOrDefault(c => c.UqId == card.UqId) ?? card).Cast<ICard>().ToList();
        }
    }
}
