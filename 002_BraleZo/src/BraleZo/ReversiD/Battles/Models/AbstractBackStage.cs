/*
 * Keeps one side's back-stage hand of up to ENTRY_SIZE cards, tracking list order in AllEntries
 * and which physical slots are filled in Slots. Remove, reached through Submit or ForceSubmit,
 * turns the card's list index into a physical slot, clears that slot and records it in
 * LastSubmitIndex. The next Add refills that slot and inserts the new card at the matching list
 * position, so list and slots stay aligned. ForceSelectCard narrows Entries to a single card by
 * locking all the others in LockedCards, and passing null lifts the lock. Cloning and reference
 * repair are left to subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using UnityEngine;
using BraleZo.ReversiD.Models;
using Newtonsoft.Json;
using SimpleJSON;

namespace BraleZo.ReversiD.Battles.Models
{
    public abstract class AbstractBackStage : IBackStage
    {
        /// <summary>
        /// Number of physical slots; RemoveAll sizes both the Slots array and the starting list
        /// capacity from it.
        /// </summary>
        public static readonly int ENTRY_SIZE = 4;

        /// <summary>
        /// 背面に残っているピース
        /// 変更のロック中は、全てのピースが入っています
        /// Entriesプロパティで、ロック中を考慮したピース一覧を取得できます
        /// </summary>
        public List<ICard> AllEntries { get; protected set; }

        /// <summary>
        /// 直近で捨てたピースのインデックス
        /// </summary>
        public int LastSubmitIndex { get; protected set; }

        /// <summary>
        /// 直近で捨てたピース
        /// </summary>
        public ICard LastSubmit { get; protected set; }

        /// <summary>
        /// 直近で追加したピース (Stock
        /// </summary>
        public ICard LastAdded { get; protected set; }

        /// <summary>
        /// 捨てるカードを選択した時のインデックス（表示上のインデックスであり、LastSubmitIndexとは異なる
        /// </summary>
        public int SelectedIndex { get; set; }

        /// <summary>
        /// 強制的に捨てさせるカード (ピースＵＩから特定のカードを絞り込むマーカー | Maker of card to filter
        /// </summary>
        public List<ICard> LockedCards { get; protected set; }

        /// <summary>
        /// ロック中かどうか
        /// </summary>
        [JsonIgnore]
        public bool IsLocked { get { return LockedCards != null && LockedCards.Count > 0; } }

        /// <summary>
        /// ロック中を考慮してピースのエントリーリストを返します
        /// ロック中の場合は強制的に捨てることになるカード以外を取得してEntriesとして返します
        /// ロック中でない場合はAllEntriesがそのまま返されます
        /// </summary>
        [JsonIgnore]
        public List<ICard> Entries { get { return (LockedCards == null) ? new List<ICard>(AllEntries) : AllEntries.Except(LockedCards).ToList(); } }

        /// <summary>
        /// 値が -1 以上である場合は使用されたピースが存在します。
        /// </summary>
        [JsonIgnore]
        public bool IsModified { get { return LastSubmitIndex > -1; } }

        [JsonIgnore]
        public bool HasAura { get { return AllEntries.Any(card => card.Skill_Primary.IsAura); } }

        /// <summary>
        /// One flag per physical slot, true while a card sits there; AllEntries lists cards in slot
        /// order with empty slots skipped, so list index and slot index differ once an earlier slot
        /// is empty.
        /// </summary>
        public bool[] Slots { get; protected set; }

        public abstract IBackStage Clone();

        public abstract void FixReference(IEnumerable<ICard> allCards);

        protected AbstractBackStage()
        {
            // Starts empty: AllEntries and Slots are allocated and LastSubmitIndex is -1, which
            // Add reads as append to the end.
            RemoveAll();
        }

        /// <summary>
        /// 指定したカードのUqIdが存在するかどうか
        /// </summary>
        /// <param name="cardUqId">カードのUqId</param>
        /// <returns>存在したらtrueを返す</returns>
        public bool IsEntried(string cardUqId)
        {
            return AllEntries.Any(card => card.UqId == cardUqId);
        }

        public override string ToString()
        {
            string s = "----------------------- backstage";
            if (AllEntries != null) AllEntries.ForEach(card =>
            {
                if (card != null) s += string.Format("\n  {0}", ((ImmutableCardModel)card).ToDebugString());
            });
            return s;
        }

        /// <summary>
        /// 新しい Piece を代入
        /// </summary>
        public ICard Add(ICard card)
        {
            //最後にSubmitした場所に追加する
            int slot = LastSubmitIndex == -1 ? AllEntries.Count : LastSubmitIndex;
            int index = LastSubmitIndex == -1 ? slot : Slots.Take(slot).Count(s => s);
            // With no discard yet the piece is appended; otherwise it fills the discarded
            // physical slot, inserted at the list position of the occupied slots before it.
            AllEntries.Insert(index, card);
            LastAdded = card;
            Slots[slot] = true;
            return card;
        }

        /// <summary>
        /// 念入りに管理しろよ...
        /// </summary>
        /// <param name="card"></param>
        public void Remove(ICard card)
        {
            if (card == null) throw new Exception("card's null.");
            // A missing card is an error: the current entries are logged as warnings and the
            // method throws with nothing changed.
            if (!AllEntries.Contains(card))
            {
                foreach (var c in AllEntries)
                {
                    Debug.LogWarning(((ImmutableCardModel)c).ToDebugString());
                }
                throw new Exception("failed RemoveEntryPiece:" + ((ImmutableCardModel)card).ToDebugString());
            }
            // IndexOf gives the list position; when the list is full that position is taken as the
            // slot number and the mapping below is skipped.
            LastSubmitIndex = AllEntries.IndexOf(card);
            //Slot数で、指定したIndexのカードの物理スロットを特定
            if (AllEntries.Count < ENTRY_SIZE)
            {
                // Walks the filled slots, counting them, until the count equals the list position.
                // Example: Slots true,false,true,true and D at list index 2: slots 0 and 2 count
                // as 0 and 1, slot 3 matches, so LastSubmitIndex becomes 3.
                int cnt = 0;
                for (int i = 0; i < ENTRY_SIZE; i++)
                {
                    if (!Slots[i]) continue;
                    if (LastSubmitIndex == cnt)
                    {
                        LastSubmitIndex = i;
                        break;
                    }
                    cnt++;
                }
            }
            AllEntries.Remove(card);
            // LastSubmitIndex now holds the emptied physical slot, which the next Add fills and
            // which makes IsModified true.
            Slots[LastSubmitIndex] = false;
        }

        /// <summary>
        /// すべて消去
        /// </summary>
        public void RemoveAll()
        {
            AllEntries = new List<ICard>(ENTRY_SIZE);
            LastSubmitIndex = -1;
            Slots = new bool[ENTRY_SIZE];
        }

        /// <summary>
        /// 使用したカードを捨てる
        /// </summary>
        public void Submit(ICard card)
        {
            Remove(card);
            LastSubmit = card;
        }

        /// <summary>
        /// 任意のカードを捨てさせる
        /// </summary>
        public ICard ForceSubmit(int index)
        {
            // index is a position in AllEntries, not a physical slot; it is kept as SelectedIndex
            // before Remove shifts the list.
            SelectedIndex = index;
            LastSubmit = AllEntries[index];
            Remove(LastSubmit);
            return LastSubmit;
        }

        /// <summary>
        /// カードのUqIdを指定して、一致するカードモデルを取得します
        /// </summary>
        /// <param name="cardUqId">カードのUqId</param>
        /// <returns>一致するカードモデル</returns>
        public ICard GetCardByUqId(string cardUqId)
        {
            return AllEntries.FirstOrDefault(card => card.UqId == cardUqId);
        }

        /// <summary>
        /// SubmitIndex以上の値しか参照しないが、リスト順を尊重した厳密なEntries操作をしたいときはSubmitCardと併用してください
        /// (SubmitCardの引数を渡すだけ)
        /// </summary>
        public void ForceSelectCard(ICard card)
        {
            Debug.Log(card);
            if (card == null)
            {
                LockedCards = null;
                return;
            }
            Debug.Log("force piece:" + card.UqId);
            //エントリーに存在しなかったらエラー
            if (!AllEntries.Contains(card)) throw new Exception(string.Format("failed ForceSelectCard: {0}", card));
            //card指定以外を破棄
            LockedCards = AllEntries.Where(c => c != card).ToList();
        }


        public JSONArray ToJSON_simple() {
            var entry = new JSONArray();
            AllEntries.Where(card => card != null).ToList().ForEach(card => {
                entry.Add(null, card.ToJSON_simple());
            });
            return entry;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            var model = obj as AbstractBackStage;
            if (model == null) return false;
            // Entries must match in the same order and LastSubmitIndex must match; Slots,
            // LastSubmit and the locks are not compared.
            return (model != null && model.AllEntries.SequenceEqual(AllEntries) && model.LastSubmitIndex == LastSubmitIndex);
        }

        public bool Equals_ForTest(object obj)
        {
            if (obj == null) return false;
            var model = obj as AbstractBackStage;
            if (model == null) return false;
            int i = 0;
            // Pairs the other model's cards with this list by position through a running counter,
            // comparing each pair with the card's own Equals_ForTest.
            return (model != null && model.AllEntries.All(card => card.Equals_ForTest(AllEntries[i++])) && model.LastSubmitIndex == LastSubmitIndex);
        }

        public override int GetHashCode()
        {
            if (AllEntries == null) return 0;
            // XOR of card hashes ignores order, so two models holding the same sequence, as Equals
            // requires, hash alike.
            int hash = 0;
            foreach (var card in AllEntries)
                hash ^= card.GetHashCode();
            return hash;
        }
    }
}
