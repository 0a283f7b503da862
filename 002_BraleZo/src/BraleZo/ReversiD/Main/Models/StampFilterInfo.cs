/*
 * Stamp filters built on the generic filter info. Each category narrows a stamp list by its
 * checked entries and returns the input unchanged when nothing is checked. The factory builds two
 * categories in a fixed order: in-use pages first, then acquisition category. Both use one shared
 * storage group, and their state is restored from a saved index list that must follow the same
 * order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Models {
    // スタンプフィルター
    public abstract class AbstractStampFilterInfo : AbstractFilterInfo {
        public abstract List<StampModel> Filter(List<StampModel> stamps);

        // コンストラクタ
        public AbstractStampFilterInfo(string persistatnGroupName) : base(persistatnGroupName) {}
    }

    //スタンプフィルタファクトリ
    public static class StampFilterFactory {
        /// <summary>
        /// checkedList must hold one inner list per category, two in all and in this order.
        /// Otherwise RestoreByCheckedList ignores it and every entry stays unchecked.
        /// </summary>
        public static StampFilterInfoList Create(StampSetModel stampSet, List<List<int>> checkedList) {
            
            string groupName = "_stamp_filter_";
            StampFilterInfoList list = new StampFilterInfoList();
            list.AddFilterInfo(new StampFilterInfoInUse(groupName));
            list.AddFilterInfo(new StampFilterInfoHowToGet(groupName, stampSet.StampCategoryList));
            list.RestoreByCheckedList(checkedList);

            return list;
        }
    }

    // 入手方法
    public class StampFilterInfoHowToGet : AbstractStampFilterInfo {
        private List<StampCategory> mStampCategoryList;
        /// <summary>
        /// One checkbox is added per category in the order of stampCategoryList, so entry positions
        /// map directly to list positions.
        /// </summary>
        public StampFilterInfoHowToGet(string persistatnGroup, List<StampCategory> stampCategoryList) : base(persistatnGroup) {
            mStampCategoryList = stampCategoryList;
            First = CreateFirst("入手方法");
            int index = 0;
            mStampCategoryList.ForEach(title => {
                SecondList.Add(CreateSecond(index));
                index++;
            });
        }

        public override List<StampModel> Filter(List<StampModel> stamps) {

            // Checked positions are turned into category Ids. If the categories at positions 0 and
            // 1 have Ids 5 and 8 and only position 1 is checked, only stamps with CategoryId 8 are
            // kept.
            var checkedCategoryList = new List<int>();
            GetCheckedIndexList().ForEach(index => {
                checkedCategoryList.Add(mStampCategoryList[index].Id);
            });

            if (checkedCategoryList.Count == 0) {
                // With nothing checked there is no narrowing, and the same list instance is
                // returned.
                return stamps;
            }

            return stamps.Where(stamp => checkedCategoryList.Contains(stamp.CategoryId)).ToList();
        }

        public override DisplayObject CreateTitleIcon() {
            return SelectMenuIconFactory.StampHowToGet();
        }

        public override DisplayObject CreateSecondIconAt(int index) {
            var stampCategory = mStampCategoryList[index];
            return SelectMenuIconFactory.StampCategory(stampCategory.TypeId);
        }

        /// <summary>
        /// The category label serves as both the storage-key suffix and the title.
        /// </summary>
        protected override string GetPersistantKeySuffix(int index) {
            return mStampCategoryList[index].Label.ToString();
        }

        protected override string GetSecondTitle(int index) {
            return mStampCategoryList[index].Label.ToString();
        }
    }

    // 使用中
    public class StampFilterInfoInUse: AbstractStampFilterInfo {
        /// <summary>
        /// Three fixed page entries. An entry's position in this list is the page value compared in
        /// Filter.
        /// </summary>
        private readonly List<string> mTitleList = new List<string> { "ページ1", "ページ2", "ページ3" };

        public StampFilterInfoInUse(string persistatnGroup) : base(persistatnGroup) {
            First = CreateFirst("使用中スタンプ");
            int index = 0;
            mTitleList.ForEach(page => {
                SecondList.Add(CreateSecond(index));
                index++;
            });
        }

        public override List<StampModel> Filter(List<StampModel> stamps) {

            var checkedPageList = new List<int>();
            GetCheckedIndexList().ForEach(index => {
                checkedPageList.Add(index);
            });

            if (checkedPageList.Count == 0) {
                return stamps;
            }

            return stamps.Where(stamp => {
                // When any page is checked, stamps without a SetIndex are dropped.
                if (stamp.SetIndex == null) {
                    return false;
                }
                // The first element of SetIndex is compared with the checked positions. With
                // positions 0 and 2 checked, a stamp whose SetIndex[0] is 2 is kept and one with 1
                // is dropped.
                int page = stamp.SetIndex[0];
                return checkedPageList.Contains(page);
            }).ToList();
        }

        public override DisplayObject CreateTitleIcon() {
            return SelectMenuIconFactory.StampInUse();
        }
        public override DisplayObject CreateSecondIconAt(int index) {
            return SelectMenuIconFactory.StampInUse();
        }

        protected override string GetPersistantKeySuffix(int index) {
            return mTitleList[index].ToString();
        }

        protected override string GetSecondTitle(int index) {
            return mTitleList[index].ToString();
        }
    }
}
