using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Caches;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// Card sort info for this app.
    /// </summary>
    public class CardSortInfo : ICardSortInfo
    {
        CardSort mCurrentCardSort;

        public string PersistantKey { get; private set; }

        /// <summary>
        /// List of CardSort.
        /// </summary>
        public List<CardSort> List { get; private set; }

        /// <summary>
        /// Default card sort type.
        /// </summary>
        public CardSort DefaultCardSort { get; private set; }

        /// <summary>
        /// Creates new CardSortInfo.
        /// </summary>
        /// <param name="key">Persistant Key. If null, no persistant.</param>
        /// <param name="list">Enable CardSort type list.</param>
        public CardSortInfo(string key, List<CardSort> list)
        {
            this.PersistantKey = key;
            this.List = list;
            // The first entry of the list is the default, so the list must hold at least one item
            // or this throws.
            this.DefaultCardSort = List[0];
            mCurrentCardSort = this.DefaultCardSort;
        }

        /// <summary>
        /// Current CardSort type.
        /// </summary>
        public CardSort CardSort
        {
            get
            {
                return mCurrentCardSort;
            }
            set
            {
                // A value outside the enabled list, such as a sort restored from another screen's
                // list, falls back to the default.
                if (!this.List.Contains(value))
                {
                    value = this.DefaultCardSort;
                }

                // Setting the current value again skips the save.
                if (mCurrentCardSort == value)
                {
                    return;
                }

                mCurrentCardSort = value;
                this.SaveCurrentCardSort();
            }
        }

        /// <summary>
        /// Restore saved card sort if PersistantKey is not null, otherwise default.
        /// </summary>
        public void RestoreCardSort()
        {
            if (this.PersistantKey == null)
            {
                this.CardSort = this.DefaultCardSort;
                return;
            }

            string typeStr = CardSortCache.Get(this.PersistantKey);
            // A missing or unparseable saved string yields the default.
            CardSort type = BraleZo.ReversiD.Models.AppModel.ParseEnum<CardSort>(typeStr, this.DefaultCardSort);
            this.CardSort = type;
        }

        void SaveCurrentCardSort()
        {
            if (this.PersistantKey == null)
            {
                return;
            }

            // The enum name is stored, so renaming a CardSort member makes old saved values fall
            // back to the default.
            CardSortCache.Set(this.PersistantKey, this.CardSort.ToString());
        }
    }
}
