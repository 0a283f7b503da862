/*
 * Holds one filter category for a select menu: a heading entry (First) and an ordered list of
 * checkbox entries (SecondList). The position of each entry in SecondList is the index used by
 * every other method. Subclasses fill First and SecondList in their constructors and supply the
 * title, icon and storage-key suffix for each index. Checked state is restored from PlayerPrefs or
 * from a list of checked indexes, read back as icons, counts or index lists, and written to
 * PlayerPrefs by Save. A null group name turns off all PlayerPrefs reads and writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Models {
    public abstract class AbstractFilterInfo : IFilterInfo {
        public string PersistantGroup { get; private set; }
        public ISelectMenuInfo First { get; protected set; }
        public List<ISelectMenuInfo> SecondList { get; private set; }

        public abstract DisplayObject CreateTitleIcon();
        public abstract DisplayObject CreateSecondIconAt(int index);

        protected abstract string GetPersistantKeySuffix(int index);
        protected abstract string GetSecondTitle(int index);


        /// <summary>
        /// SecondList starts empty; each subclass constructor adds one entry per option.
        /// </summary>
        public AbstractFilterInfo(string persistatnGroupName) {
            PersistantGroup = persistatnGroupName;
            SecondList = new List<ISelectMenuInfo>();
        }

        /// <summary>
        /// Each entry takes the stored flag for its position. A missing key reads as 0, so that
        /// entry ends up unchecked.
        /// </summary>
        public void RestoreByPlayerPrefs() {
            int index = 0;
            SecondList.ForEach(info => {
                SetChecked(info, RestoreCheckedFlag(index));
                index++;
            });
        }

        /// <summary>
        /// Only the listed positions are checked and every other entry is cleared. For [0, 2] over
        /// three entries, the first and third end up checked. A null list leaves the current state
        /// untouched.
        /// </summary>
        public void RestoreByCheckedList(List<int> checkedIndexList) {
            if(checkedIndexList == null) {
                return;
            }
            int index = 0;
            SecondList.ForEach(info => {
                SetChecked(info, checkedIndexList.Contains(index));
                index++;
            });
        }

        public List<DisplayObject> CreateCheckedIconList() {
            List<DisplayObject> list = new List<DisplayObject>();
            int index = 0;
            SecondList.ForEach(info => {
                if(info.Checked) {
                    list.Add(CreateSecondIconAt(index));
                }
                index++;
            });
            return list;
        }

        public int GetCheckedCount() {
            int count = 0;
            SecondList.ForEach(info => {
                if(info.Checked) {
                    count++;
                }
            });
            return count;
        }

        /// <summary>
        /// First must already be assigned by the subclass, because it is reset together with every
        /// second-level entry.
        /// </summary>
        public virtual void Reset() {
            First.Reset();
            SecondList.ForEach(info => {
                info.Reset();
            });
        }

        public virtual void Save() {
            int index = 0;
            SecondList.ForEach(info => {
                SaveInfo(index, info);
                index++;
            });
        }

        /// <summary>
        /// Sets every entry without looking at ButtonEnabled, unlike the two restore methods.
        /// </summary>
        public virtual void CheckAll() {
            SecondList.ForEach(info => {
                info.Checked = true;
            });
        }

        /// <summary>
        /// Indexes come out in ascending SecondList order. FilterInfoList.IsEqualState compares
        /// these lists with SequenceEqual, which depends on that order.
        /// </summary>
        public List<int> GetCheckedIndexList() {
            List<int> list = new List<int>();
            int index = 0;
            SecondList.ForEach(info => {
                if(info.Checked) {
                    list.Add(index);
                }
                index++;
            });
            return list;
        }

        public bool IsExistCheckedFilter() {
            return SecondList.Any(info => info.Checked);
        }


        protected SelectMenuInfo CreateFirst(string title) {
            var info = new SelectMenuInfo(title, CheckableType.UNKNOWN);
            return info;
        }

        protected CheckBoxInfo CreateSecond(int index, bool buttonEnabled = true) {
            string title = GetSecondTitle(index);
            var info = new CheckBoxInfo(title);
            info.ButtonEnabled = buttonEnabled;
            return info;
        }

        private void SaveInfo(int index, ISelectMenuInfo info) {
            if(PersistantGroup == null) {
                return;
            }
            string key = GetPersistantKey(index);
            PlayerPrefs.SetInt(key, info.Checked ? 1 : 0);
        }

        private bool RestoreCheckedFlag(int index) {
            if(PersistantGroup == null) {
                return false;
            }
            return PlayerPrefs.GetInt(GetPersistantKey(index), 0) == 1;
        }

        /// <summary>
        /// The key is the group name, an underscore, then the suffix. Group "_stamp_filter_" with
        /// suffix "X" gives "_stamp_filter__X".
        /// </summary>
        private string GetPersistantKey(int index) {
            if(PersistantGroup == null) {
                return null;
            }
            return PersistantGroup + "_" + GetPersistantKeySuffix(index);
        }

        /// <summary>
        /// An entry whose button is disabled can never be restored as checked.
        /// </summary>
        private void SetChecked(ISelectMenuInfo info, bool isChecked) {
            info.Checked = info.ButtonEnabled ? isChecked : false;
        }
    }
}
