/*
 * Keeps an ordered list of filter categories and forwards most calls to them, either to one
 * category by position or to all of them in order. The checked state of the whole list is captured
 * as one index list per category. RestoreByCheckedList reads that shape back and IsEqualState
 * compares against it. Reset and save can be done for one category or for all.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using pumpkin.events;

namespace BraleZo.ReversiD.Main.Models {
    public class FilterInfoList : IFilterInfoList {
        protected List<IFilterInfo> mFilterList;

        // コンストラクタ
        public FilterInfoList() {
            mFilterList = new List<IFilterInfo>();
        }

        /// <summary>
        /// Keeps the entries that are of type T, in list order.
        /// </summary>
        public List<T> GetTargetFilterInfoList<T>() where T : class, IFilterInfo {
            List<T> list = new List<T>();
            mFilterList.ForEach(info => {
                if(info is T) {
                    list.Add(info as T);
                }
            });
            return list;
        }

        /// <summary>
        /// The outer position matches the category position, so the result can be passed back to
        /// RestoreByCheckedList.
        /// </summary>
        public List<List<int>> GetCheckedIndexList() {
            var list = new List<List<int>>();
            mFilterList.ForEach(info => {
                list.Add(info.GetCheckedIndexList());
            });
            return list;
        }

        /// <summary>
        /// The states are equal only when the category counts match and each category's checked
        /// indexes match in the same order. For example, [[0],[1,2]] matches only if category 0 has
        /// just entry 0 checked and category 1 has just entries 1 and 2 checked. A null argument
        /// yields false.
        /// </summary>
        public bool IsEqualState(List<List<int>> checkedIndexList) {
            if(checkedIndexList == null) {
                return false;
            }
            List<List<int>> currentCheckedIndexList = GetCheckedIndexList();
            int count = currentCheckedIndexList.Count;
            if(count != checkedIndexList.Count) {
                return false;
            }
            for(int i = 0; i < count; i++) {
                bool isEqual = currentCheckedIndexList[i].SequenceEqual(checkedIndexList[i]);
                if(!isEqual) {
                    return false;
                }
            }
            return true;
        }

        public bool IsExistCheckedFilter() {
            return mFilterList.Any(info => info.IsExistCheckedFilter());
        }

        /// <summary>
        /// An instance already in the list is not added again; the argument is returned either way.
        /// </summary>
        public IFilterInfo AddFilterInfo(IFilterInfo newInfo) {
            if(!mFilterList.Contains(newInfo)) {
                mFilterList.Add(newInfo);
            }
            return newInfo;
        }

        // 一段目の情報リストを取得
        public List<ISelectMenuInfo> GetFirstInfoList() {
            List<ISelectMenuInfo> list = new List<ISelectMenuInfo>();
            mFilterList.ForEach(info => {
                list.Add(info.First);
            });
            return list;
        }

        /// <summary>
        /// The index-based methods throw for a position outside the list.
        /// </summary>
        public List<ISelectMenuInfo> GetSecondInfoListAtIndex(int index) {
            return mFilterList[index].SecondList;
        }

        public IFilterInfo GetFilterInfoAtIndex(int index) {
            return mFilterList[index];
        }

        public pumpkin.display.DisplayObject CreateTitleIcon(int index) {
            return mFilterList[index].CreateTitleIcon();
        }

        public List<pumpkin.display.DisplayObject> CreateCheckedIconList(int index) {
            return mFilterList[index].CreateCheckedIconList();
        }

        public int GetCheckedCount(int index) {
            return mFilterList[index].GetCheckedCount();
        }

        public void RestoreByPlayerPrefs() {
            mFilterList.ForEach(info => {
                info.RestoreByPlayerPrefs();
            });
        }

        /// <summary>
        /// A null list, or one whose length differs from the number of categories, is ignored as a
        /// whole, so positions never shift. A null inner list leaves that category unchanged.
        /// </summary>
        public void RestoreByCheckedList(List<List<int>> checkedList) {
            if(checkedList == null) {
                return;
            }
            if(checkedList.Count != mFilterList.Count) {
                return;
            }
            int index = 0;
            mFilterList.ForEach(info => {
                info.RestoreByCheckedList(checkedList[index]);
                index++;
            }); 
        }

        public void ResetAll(bool thenSave = false) {
            mFilterList.ForEach(info => info.Reset());
            if(thenSave) {
                SaveAll();
            }
        }

        public void SaveAll() {
            mFilterList.ForEach(info => info.Save());
        }

        public void ResetAtIndex(int index, bool thenSave = false) {
            mFilterList[index].Reset();
            if(thenSave) {
                SaveAtIndex(index);
            }
        }

        public void SaveAtIndex(int index) {
            mFilterList[index].Save();
        }

        /// <summary>
        /// Returns a new list holding the same category objects.
        /// </summary>
        public List<IFilterInfo> ToList() {
            return mFilterList.ToList();
        }
   }
}
