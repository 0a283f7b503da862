/*
 * Radio-button menu for picking a birthday month from 1 to 12. The incoming month is kept only if
 * it lies in that range; otherwise DEFAULT_MONTH is used. Because of that, exactly one row is
 * checked when the list is built, and the view scrolls to that row when added. Picking a row
 * stores its month in ActiveMonth.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class SakashoSetBirthdayMonthMenuViewController : RadioButtonMenuViewController {
        public List<int> MonthList { get; private set; }
        public int ActiveMonth { get; private set; }

        private const int DEFAULT_MONTH = 1;
        
        //----------------------------------------------------------------------

        public SakashoSetBirthdayMonthMenuViewController(DisplayObjectContainer container_mc, int activeMonth) : base(container_mc) {
            Title = "月";

            // Months 1 to 12 in order, so month m sits at index m - 1.
            MonthList = Enumerable.Range(1, 12).ToList();
            ActiveMonth = activeMonth;
            // An out-of-range value such as 0 or 13 falls back to month 1.
            if (!MonthList.Contains(ActiveMonth)) {
                ActiveMonth = DEFAULT_MONTH;
            }
            SelectMenuInfoList = CreateList();

            FooterType = SelectMenuFooterType.COMPLETE;
        }


        //----------------------------------------------------------------------

        protected override void OnViewAdded() {
            base.OnViewAdded();
            // IndexOf cannot return -1 here because the constructor forces ActiveMonth into
            // MonthList. For example, month 5 scrolls to index 4.
            int index = MonthList.IndexOf(ActiveMonth);
            ScrollByIndex(index);
        }

        protected override void OnSelectMenuCell(SelectMenuCell cell) {
            ActiveMonth = MonthList[cell.Index];
            base.OnSelectMenuCell(cell);
        }

        //----------------------------------------------------------------------

        private List<ISelectMenuInfo> CreateList() {
            var list = MonthList.Select((int month) => {
                return CreateInfo(month);
            }).Cast<ISelectMenuInfo>().ToList();
            return list;
        }

        private RadioButtonInfo CreateInfo(int month) {
            string title = month.ToString();
            var info = new RadioButtonInfo(title, false);
            // Only the row for ActiveMonth, as it stood when the list was built, starts checked.
            info.Checked = (month == ActiveMonth);
            return info;
        }
    }
}
