/*
 * Builds the full stamp collection from one JSON node: the stamp list, the category list and the
 * stamp sets. The sets are not kept as objects; each is written back onto its stamps as a [set,
 * position] index. mSetCount records the number of sets and the largest number of stamp ids in any
 * one set. UpdateStampSetIndexes can later overwrite those indexes from a caller's dictionary.
 * Both lists are returned directly, so callers share them.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Models
{
    public class StampSetModel : AppModel
    {
        private List<StampModel> mStampList;
        private List<StampCategory> mCategories;
        /// <summary>
        /// Starts at zero, so both values stay 0 when there is no stamp_set data.
        /// </summary>
        private int[] mSetCount = new int[]{ // [0]セット数、[1]スタンプ数上限.
            0,
            0
        };

        public StampSetModel(JSONNode node)
        {
            this.Parse(node);
        }

        public List<StampModel> StampList { get { return this.mStampList; } }

        public List<StampCategory> StampCategoryList { get { return this.mCategories; } }

        /// <summary>
        /// 表示可能な状態の（必要情報を持っている）スタンプ数を取得.
        /// </summary>
        public int GetStampTotalCount()
        {
            return this.mStampList.Count;
        }

        /// <summary>
        /// 表示可能なスタンプのうち、取得済みでリストに表示するもののカウントを取得.
        /// </summary>
        public int GetStampCount()
        {
            // Counts only obtained stamps (positive get time) out of the full list.
            return this.mStampList.Where(stamp => stamp.IsGet).Count();
        }

        public int[] SetCount
        {
            // Returns the array itself, so writes through it change this model's counts.
            get { return this.mSetCount; }
        }

        /// <summary>
        /// Only stamps present as dictionary keys get a new index; the rest keep theirs, and a null
        /// dictionary changes nothing.
        /// </summary>
        public void UpdateStampSetIndexes(Dictionary<StampModel, int[]> orderedIndexes)
        {
            if (orderedIndexes == null)
                return;

            for (int i = 0, count = this.mStampList.Count; i < count; i++)
            {
                StampModel stamp = this.mStampList[i];
                int[] setIndex = null;

                if (orderedIndexes.TryGetValue(stamp, out setIndex))
                {
                    stamp.SetIndex = setIndex;
                }
            }
        }

        private void Parse(JSONNode node)
        {
            //--------------------------------------------------------
            //  基本情報
            //--------------------------------------------------------
            this.mStampList = new List<StampModel>();

            // スタンプ情報
            JSONNode jsonStamplist = node["stamp"];

            // A missing "stamp" key leaves the list empty; otherwise array order becomes list
            // order.
            if (jsonStamplist != null)
            {
                for (int i = 0, count = jsonStamplist.Count; i < count; i++)
                {
                    JSONNode child = jsonStamplist[i];
                    StampModel stamp = new StampModel(node: child);
                    this.mStampList.Add(stamp);
                }
            }

            // スタンプカテゴリ情報.
            this.mCategories = new List<StampCategory>();
            JSONNode jsonCategoryList = node["stamp_category"];

            if (jsonCategoryList != null)
            {
                for (int i = 0, count = jsonCategoryList.Count; i < count; i++)
                {
                    JSONNode child = jsonCategoryList[i];
                    StampCategory category = new StampCategory(node: child);
                    this.mCategories.Add(category);
                }
            }

            //--------------------------------------------------------
            //  セットスタンプリスト
            //--------------------------------------------------------
            JSONNode jsonStampSetList = node["stamp_set"]; // 空欄にもarray形式挿入されてる.

            if (jsonStampSetList != null)
            {
                // The set count comes from the array length, even if some entries turn out to have
                // no stamp ids.
                this.mSetCount[0] = jsonStampSetList.Count; // セット数.

                for (int i = 0; i < this.mSetCount[0]; i++)
                {
                    JSONNode jsonStampId = jsonStampSetList[i]["stamp_id"];

                    if (jsonStampId == null)
                        continue;

                    // Tracks the longest set; sets of 3, 5 and 2 ids leave mSetCount[1] at 5.
                    this.mSetCount[1] = Mathf.Max(jsonStampId.Count, this.mSetCount[1]); // スタンプ数.

                    for (int j = 0, cnt = jsonStampId.Count; j < cnt; j++)
                    {
                        JSONNode stampId = jsonStampId[j];

                        if (stampId == null)
                            continue;

                        // Id で一致するものを検索
                        StampModel stamp = this.mStampList.Find(s => (s.Id == stampId.Value));
                        
                        if (stamp != null)
                        {
                            // A stamp listed in several sets keeps the last position written here.
                            stamp.SetIndex = new int[2]{ i, j };
                        }
                    }
                }
            }

        }

    } // class
} // namespace
