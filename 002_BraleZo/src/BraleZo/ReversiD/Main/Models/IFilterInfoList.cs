/*
 * Ordered filter groups addressed by index, with reset and save for all of them or one, checked
 * state as nested index lists, and icon builders for each group.
 */
using System.Collections.Generic;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Models
{
    public interface IFilterInfoList
    {
        List<List<int>> GetCheckedIndexList();
        /// <summary>
        /// Compares the current checks with a nested list like the one GetCheckedIndexList returns.
        /// </summary>
        bool IsEqualState(List<List<int>> checkedIndexList);
        bool IsExistCheckedFilter();
        IFilterInfo AddFilterInfo(IFilterInfo newInfo);
        List<ISelectMenuInfo> GetFirstInfoList();
        List<ISelectMenuInfo> GetSecondInfoListAtIndex(int index);
        IFilterInfo GetFilterInfoAtIndex(int index);
        /// <summary>
        /// Picks out the groups of class type T.
        /// </summary>
        List<T> GetTargetFilterInfoList<T>() where T : class, IFilterInfo;
        DisplayObject CreateTitleIcon(int index);
        List<DisplayObject> CreateCheckedIconList(int index);
        int GetCheckedCount(int index);
        void RestoreByCheckedList(List<List<int>> checkedList);
        void ResetAll(bool thenSave = false);
        void SaveAll();
        void ResetAtIndex(int index, bool thenSave = false);
        void SaveAtIndex(int index);
    }
}
