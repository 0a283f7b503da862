/*
 * Holds a player's card list and keeps it in the order given by a CardSort. Each constructor
 * starts with an empty list and fills it from the JSON wrapper, a bare array or another box. Most
 * then call Sort, which replaces the list with the helper's sorted result. Lookup by UqId is a
 * linear scan, enumeration goes through ListEnumerator over the current list, and MutableCopy
 * hands the box to MutableCardBoxModel.
 */
namespace BraleZo.ReversiD.Main.Models
{
    using BraleZo.ReversiD.Main.Helpers;
    using BraleZo.ReversiD.Models;
    using SimpleJSON;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class ImmutableCardBoxModel : AppModel, IEnumerable
    {
        protected List<ImmutableCardModel> mCards;
        /// <summary>
        /// Defaults to GETTIME and is replaced by sort_order or copied from another box.
        /// </summary>
        protected CardSort mSort = CardSort.GETTIME;

        public ImmutableCardBoxModel()
        {
            this.mCards = new List<ImmutableCardModel>();
        }

        public ImmutableCardBoxModel(JSONNode node)
        {
            this.mCards = new List<ImmutableCardModel>();
            // Without a card_box object the error is logged, and the box stays empty with GETTIME
            // order; otherwise the cards come from card_box.card.
            if (!AppModel.ValidateJSONValue(node, "card_box"))
            {
                Debug.LogError("card_box is null.");
            }
            else
            {
                this.mSort = AppModel.ParseEnum<CardSort>(node["card_box"], "sort_order", CardSort.GETTIME);
                this.ParseCards(node["card_box"]["card"]);
                this.Sort();
            }
        }

        public ImmutableCardBoxModel(JSONArray ary)
        {
            this.mCards = new List<ImmutableCardModel>();
            this.ParseCards(ary);
            this.Sort();
        }

        /// <summary>
        /// Each card is copied through the ImmutableCardModel copy constructor, so the new box
        /// holds its own card objects, which are then resorted with the copied order.
        /// </summary>
        public ImmutableCardBoxModel(ImmutableCardBoxModel other)
        {
            this.mCards = new List<ImmutableCardModel>();
            this.mSort = other.mSort;
            foreach (ImmutableCardModel model in other.mCards)
            {
                this.mCards.Add(new ImmutableCardModel(model));
            }
            this.Sort();
        }

        public bool ContainsByUqId(string uqId)
        {
            return (this.SearchIndexByUqId(uqId) >= 0);
        }

        public IEnumerator GetEnumerator()
        {
            return new ListEnumerator<ImmutableCardModel>(this.mCards);
        }

        protected virtual void ParseCards(JSONNode node)
        {
            // A null node adds nothing; otherwise each array item becomes one card, appended in
            // array order before Sort runs.
            if (node != null)
            {
                JSONArray array = node.AsArray;
                foreach (JSONNode cardNode in array)
                {
                    ImmutableCardModel item = new ImmutableCardModel(cardNode);
                    this.mCards.Add(item);
                }
            }
        }

        /// <summary>
        /// Returns the first matching position or -1. Null entries are skipped but still counted,
        /// so the result matches the indexer: in [null, A], searching for A returns 1.
        /// </summary>
        public int SearchIndexByUqId(string uqId)
        {
            int index = 0;
            foreach (ImmutableCardModel model in this.mCards)
            {
                if ((model != null) && (model.UqId == uqId))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        protected void Sort()
        {
            // Assigns the helper's returned list, so a reference obtained earlier from Cards may
            // no longer be the box's list after a sort.
            this.mCards = CardBoxSortHelper.Sort(this.mCards, this.mSort);
        }

        public MutableCardBoxModel MutableCopy()
        {
            return new MutableCardBoxModel(this);
        }

        public override string ToString()
        {
            return string.Format("[ImmutableCardBoxModel: SortOrder={0}, NumOfCards={1}]", this.SortOrder, this.Count);
        }

        public bool ContainARankCards
        {
            get
            {
                // True as soon as one card's RarityType, as an int, is 5 or more; an empty box
                // gives false.
                int aRankRarity = 5;
                foreach (ImmutableCardModel model in this)
                {
                    int rarityType = (int) model.RarityType;
                    if (rarityType >= aRankRarity)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the internal list itself, not a copy.
        /// </summary>
        public List<ImmutableCardModel> Cards
        {
            get
            {
                return this.mCards;
            }
        }

        public CardSort SortOrder
        {
            get
            {
                return this.mSort;
            }
        }

        public int Count
        {
            get
            {
                return this.mCards.Count;
            }
        }

        public ImmutableCardModel this[int index]
        {
            get
            {
                return this.mCards[index];
            }
        }

        /// <summary>
        /// Sum of SalePrice over non-null cards; 0 for an empty box.
        /// </summary>
        public float TotalSalePrice
        {
            get
            {
                float total = 0f;
                foreach (ImmutableCardModel model in this.mCards)
                {
                    if (model != null)
                    {
                        total += model.SalePrice;
                    }
                }
                return total;
            }
        }
    }
}
