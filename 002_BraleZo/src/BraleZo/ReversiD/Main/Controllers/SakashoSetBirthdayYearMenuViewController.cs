/*
 * Radio-button menu for picking a birthday year from START_YEAR through END_YEAR inclusive. An
 * incoming year outside that range is replaced by DEFAULT_YEAR, which lies inside it. Because of
 * that, exactly one row starts checked, and the view scrolls to that row when added. Picking a row
 * stores its year in ActiveYear.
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
    public class SakashoSetBirthdayYearMenuViewController : RadioButtonMenuViewController {
        public List<int> YearList { get; private set; }
        public int ActiveYear { get; private set; }

        private const int DEFAULT_YEAR = 2000;
        private const int START_YEAR = 1940;
        private const int END_YEAR = 2017;

        //----------------------------------------------------------------------

        public SakashoSetBirthdayYearMenuViewController(DisplayObjectContainer container_mc, int activeYear) : base(container_mc) {
            Title = "西暦";

            // The count is (END_YEAR - START_YEAR) + 1 so that both ends are included, which gives
            // 78 years with these constants.
            YearList = Enumerable.Range(START_YEAR, (END_YEAR - START_YEAR) + 1).ToList();
            ActiveYear = activeYear;
            // A year outside the list, such as 0, falls back to DEFAULT_YEAR.
            if (!YearList.Contains(ActiveYear)) {
                ActiveYear = DEFAULT_YEAR;
            }
            SelectMenuInfoList = CreateList();

            FooterType = SelectMenuFooterType.COMPLETE;
        }


        //----------------------------------------------------------------------

        protected override void OnViewAdded() {
            base.OnViewAdded();
            // The index equals ActiveYear - START_YEAR and is never -1, because the constructor
            // keeps ActiveYear inside YearList.
            int index = YearList.IndexOf(ActiveYear);
            ScrollByIndex(index);
        }

        protected override void OnSelectMenuCell(SelectMenuCell cell) {
            ActiveYear = YearList[cell.Index];
            base.OnSelectMenuCell(cell);
        }

        //----------------------------------------------------------------------

        private List<ISelectMenuInfo> CreateList() {
            var list = YearList.Select((int year) => {
                return CreateInfo(year);
            }).Cast<ISelectMenuInfo>().ToList();
            return list;
        }

        private RadioButtonInfo CreateInfo(int year) {
            string title = year.ToString();
            var info = new RadioButtonInfo(title, false);
            // Only the row for ActiveYear, as it stood when the list was built, starts checked.
            info.Checked = (year == ActiveYear);
            return info;
        }

    }
}
