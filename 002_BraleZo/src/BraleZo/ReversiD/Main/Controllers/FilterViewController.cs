/*
 * Second-level filter page that shows one IFilterInfo's second list and hands all state changes to
 * that filter info. Reset calls the filter's Reset, and Complete calls its Save, each before the
 * base handling. Each row's icon comes from the filter info by index.
 */
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Main.Controllers
{
    /**
     * 絞込み２階層目
     */
    public class FilterViewController : SelectMenuViewController
    {
        public IFilterInfo FilterInfo{ get; private set; }
        
        /**
         * コンストラクタ
         */
        public FilterViewController(DisplayObjectContainer container_mc, string title, IFilterInfo filterInfo) : base(container_mc)
        {
            //set
            FilterInfo = filterInfo;
            Title = title;
            SelectMenuInfoList = filterInfo.SecondList;
            FooterType = SelectMenuFooterType.RESET_COMPLETE;
        }

        //-----overrides
        protected override void OnSelectReset(){
            // The filter's own state is cleared before the base reset redraws or notifies.
            FilterInfo.Reset();
            base.OnSelectReset();
        }
        
        protected override void OnSelectComplete()
        {
            // Changes are saved to the filter info before the base completion handling runs.
            FilterInfo.Save();
            base.OnSelectComplete();
        }
        
        protected override DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
            return base.DelegateCreateCell(index, reuseCell);
        }
        protected override DisplayObject CreateTitleIconAt(int index)
        {
            return FilterInfo.CreateSecondIconAt(index);
        }
    }
}
