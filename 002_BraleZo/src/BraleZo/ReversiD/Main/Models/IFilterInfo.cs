/*
 * One filter group: a first menu entry and second-level entries, check state that can be reset,
 * checked in full, saved and restored, and icons for display.
 */
using System.Collections.Generic;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Models
{
    public interface IFilterInfo
    {
        string PersistantGroup { get; }
        ISelectMenuInfo First { get; }
        List<ISelectMenuInfo> SecondList { get; }
        void RestoreByPlayerPrefs();
        /// <summary>
        /// Restores from the kind of index list that GetCheckedIndexList gives.
        /// </summary>
        void RestoreByCheckedList(List<int> checkedList);
        void Reset();
        void Save();
        void CheckAll();
        DisplayObject CreateTitleIcon();
        DisplayObject CreateSecondIconAt(int index);
        List<DisplayObject> CreateCheckedIconList();
        int GetCheckedCount();
        List<int> GetCheckedIndexList();
        bool IsExistCheckedFilter();
    }
}
