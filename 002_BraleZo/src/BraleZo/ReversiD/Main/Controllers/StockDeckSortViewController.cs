/*
 * Radio-button menu for choosing how stored decks are sorted. SORT_LIST fixes the row order, and
 * the row titles, the icons and the selection handler all index into it, so they stay aligned by
 * position. Picking a row only changes ActiveStockDeckSort. Complete writes that choice to user
 * preferences before the base completion runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class StockDeckSortViewController : RadioButtonMenuViewController{
        /// <summary>
        /// Row i of the menu stands for SORT_LIST[i], so reordering this list reorders the rows and
        /// their icons together.
        /// </summary>
        private static readonly List<StockDeckSort> SORT_LIST = new List<StockDeckSort>{
            StockDeckSort.SAVE_DATE,
            StockDeckSort.FAVORITE,
            StockDeckSort.TRIBE,
            StockDeckSort.LEADER,
            StockDeckSort.SAVED_GROUP,
            StockDeckSort.ALPHABET
        };
        
        /// <summary>
        /// Starts from the value passed in and changes on each row pick. It reaches user
        /// preferences only in OnSelectComplete.
        /// </summary>
        public StockDeckSort ActiveStockDeckSort{ get; private set; }
        public DeckValidator Validator{ get; private set; }
        
        public StockDeckSortViewController(DisplayObjectContainer container_mc, StockDeckSort activeStockDeckSort) : base(container_mc)
        {
            Title = "並び順";
            ActiveStockDeckSort = activeStockDeckSort;
            SelectMenuInfoList = CreateList();
            FooterType = SelectMenuFooterType.COMPLETE;
        }
        //-----overrides
        protected override void OnSelectMenuCell(SelectMenuCell cell){
            ActiveStockDeckSort = SORT_LIST[cell.Index];
            base.OnSelectMenuCell (cell);
        }
        protected override void OnSelectReset(){
            base.OnSelectReset();
        }
        protected override void OnSelectComplete(){
            // The chosen sort is persisted here, before the base completion handling.
            UserPrefs.SaveStockDeckSort (ActiveStockDeckSort);
            base.OnSelectComplete();
        }
        protected override DisplayObject DelegateCreateCell(int index, object reuseCell){
            return base.DelegateCreateCell (index, reuseCell);
        }
        protected override DisplayObject CreateTitleIconAt(int index)
        {
            // The icon switch works on the sort type from SORT_LIST, so a type added to the list
            // without a case here logs an error and yields a null icon.
            StockDeckSort sorttype = SORT_LIST[index];
            switch (sorttype) {
                // 保存日
                case StockDeckSort.SAVE_DATE:
                    return SelectMenuIconFactory.SaveDate();
                // お気に入り
                case StockDeckSort.FAVORITE:
                    return SelectMenuIconFactory.Favorite();
                // 部族
                case StockDeckSort.TRIBE:
                    return SelectMenuIconFactory.Tribe();
                // リーダー
                case StockDeckSort.LEADER:
                    return SelectMenuIconFactory.Leader();
                // 保存分類
                case StockDeckSort.SAVED_GROUP:
                    return SelectMenuIconFactory.SavedGroup();
                // ABC順
                case StockDeckSort.ALPHABET:
                    return SelectMenuIconFactory.Alphabet();
                // unknown
                default:
                    UnityEngine.Debug.LogError ("Invalid index >> "+sorttype);
                    return null;
            }
        }
        
        //----------------------------------------------------------------------

        private List<ISelectMenuInfo> CreateList(){
            var list = SORT_LIST.Select((StockDeckSort sorttype) => {
                return CreateInfo(sorttype);
            }).Cast<ISelectMenuInfo>().ToList();
            return list;
        }
        
        private RadioButtonInfo CreateInfo(StockDeckSort sorttype){
            // Exactly one row is checked when the active sort is in SORT_LIST. A value outside the
            // list leaves every row unchecked.
            bool _isChecked = (sorttype == ActiveStockDeckSort);
            // Row titles come from DeckHelper for each sort type.
            var info = new RadioButtonInfo(DeckHelper.GetStockDeckSortTitle(sorttype), _isChecked);
            return info;
        }
    }
}
