/*
 * Close-only menu that lists the seasons of a report list in iteration order, giving every row the
 * same season icon. The row whose Season equals the current report's Season gets a marker appended
 * to its displayed name. With no current report, no row is marked.
 */
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class SeasonReportMenuViewController : SelectMenuViewController{
        /**
         * constructor
         */
        public SeasonReportMenuViewController(DisplayObjectContainer container_mc, ISeasonReport currentSeasonReport, ImmutableSeasonReportListModel seasonReportList) : base(container_mc)
        {
            Title = "シーズン選択";
            //set
            SetList(currentSeasonReport, seasonReportList);
            FooterType = SelectMenuFooterType.CLOSE;
        }
              
        //-----overrides
        protected override void OnSelectMenuCell(SelectMenuCell cell){
            base.OnSelectMenuCell (cell);
        }
        protected override DisplayObject DelegateCreateCell(int index, object reuseCell){
            return base.DelegateCreateCell (index, reuseCell);
        }
        protected override DisplayObject CreateTitleIconAt(int index)
        {
            return SelectMenuIconFactory.Season();
        }

        //----------------------------------------------------------------------
        
        /**
         * Create SelectMenuInfo
         */
        private void SetList(ISeasonReport current, ImmutableSeasonReportListModel list)
        {
            // The info list is rebuilt from scratch, one non-checkable row per report.
            SelectMenuInfoList = new List<ISelectMenuInfo>();
            
            int i = 0;
            foreach (ISeasonReport seasonReport in list) {
                string name = seasonReport.DisplaySeasonName;
                // Matching uses the Season value rather than object identity, so a separate report
                // object for the same season is still marked.
                if (current != null && current.Season == seasonReport.Season) {
                    name += "[開催中]";
                }
                var info = new SelectMenuInfo(name, CheckableType.UNKNOWN);
                SelectMenuInfoList.Add(info);
                ++i;
            }
        }
    }
}
