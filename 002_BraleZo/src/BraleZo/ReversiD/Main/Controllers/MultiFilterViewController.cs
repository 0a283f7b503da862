/*
 * First-level filter menu that lists several filter groups, with each group's checked items shown
 * as icons on the right. Picking a row hides this view and opens a FilterViewController for that
 * group on the same container. The child's completion callback destroys it, shows this view again
 * and reloads the cells so the icons reflect the new checks. A snapshot of checked indices taken
 * at the first Appear lets IsUpdatedState report whether anything changed. Reset clears all groups
 * through ResetAll.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Main.Controllers
{
    /**
     * マルチページ絞込みメニュー
     */
    public class MultiFilterViewController : SelectMenuViewController
    {
        public IFilterInfoList FilterInfoList{ get; private set; }

        /// <summary>
        /// The open second-level page, or null when none is shown.
        /// </summary>
        private FilterViewController mSecondController;
        /// <summary>
        /// Checked indices per group, recorded at the first Appear and used as the baseline for
        /// IsUpdatedState.
        /// </summary>
        private List<List<int>> mStartCheckedIndexList;
        
        /**
         * コンストラクタ
         */
        public MultiFilterViewController(DisplayObjectContainer container_mc, IFilterInfoList filterInfoList) : base(container_mc)
        {
            Title = "絞込み";
            FilterInfoList = filterInfoList;
            SelectMenuInfoList = FilterInfoList.GetFirstInfoList();
            FooterType = SelectMenuFooterType.RESET_COMPLETE;
        }
        
        //-----overrides
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            // Only the first Appear records the snapshot, so a later Appear does not move the
            // baseline.
            if(mStartCheckedIndexList == null){
                mStartCheckedIndexList = FilterInfoList.GetCheckedIndexList();
            }
        }
        public override void Destroy()
        {
            DestroySecondController();
            base.Destroy();
        }
        
        //-----public
        public bool IsUpdatedState(){
            // Without a filter list there is no state to compare, so nothing counts as updated.
            if (FilterInfoList == null) {
                return false;
            }
            // True when the filter list reports that its current checks differ from the snapshot.
            return !FilterInfoList.IsEqualState(mStartCheckedIndexList);
        }
        
        //----------------------------------------------------------------------
        
        protected override void OnSelectReset()
        {
            FilterInfoList.ResetAll(true);
            base.OnSelectReset();
        }
        
        protected override void OnSelectComplete()
        {
            base.OnSelectComplete();
        }
        
        protected override void OnSelectMenuCell(SelectMenuCell cell)
        {
            AppearSecondController(cell.Index);
            base.OnSelectMenuCell(cell);
        }
        
        protected override DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
            return base.DelegateCreateCell(index, reuseCell) as SelectMenuCell;
        }
        
        protected override int GetRightIconsCountAtIndex(int index)
        {
            // The count is found by building the same icon list that CreateRightIconListAtIndex
            // returns, so the two agree whenever the filter list gives the same icons for the same
            // index.
            return FilterInfoList.CreateCheckedIconList(index).Count;
        }
        protected override DisplayObject CreateTitleIconAt(int index)
        {
            return FilterInfoList.CreateTitleIcon(index);
        }
        protected override List<DisplayObject> CreateRightIconListAtIndex(int index)
        {
            return FilterInfoList.CreateCheckedIconList(index);
        }
        
        //----------------------------------------------------------------------
        
        private void AppearSecondController(int index)
        {
            // This menu is hidden while the second-level page uses the same container.
            mView_mc.visible = false;
            IFilterInfo filterInfo = FilterInfoList.GetFilterInfoAtIndex(index);
            // The second-level page reuses this menu's title.
            mSecondController = new FilterViewController(mContainer_mc, this.Title, filterInfo);
            mSecondController.CanSkipLoadAssets = true;
            mSecondController.Appear(true);
            mSecondController.CompleteCallback = () => {
                Back();
            };
        }
        private void Back()
        {
            // The child is destroyed before this view is shown and reloaded, so the right-hand
            // icons reflect the checks just made.
            DestroySecondController();
            mView_mc.visible = true;
            ReloadVisibleCells();
        }
        private void DestroySecondController()
        {
            // The null check, together with clearing the field afterwards, lets both Back and
            // Destroy call this without disposing the same page twice.
            if (mSecondController != null) {
                mSecondController.Disappear(true);
                mSecondController.Destroy();
                mSecondController = null;
            }
        }
    }
}
