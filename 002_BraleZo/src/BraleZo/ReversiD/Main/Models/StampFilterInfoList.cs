/*
 * Combines all stamp filter categories so that a stamp is kept only when every category keeps it.
 */
using System.Linq;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models {
    public class StampFilterInfoList : FilterInfoList {
        // コンストラクタ
        public StampFilterInfoList() {}

        public List<StampModel> Filter(List<StampModel> stamps) {
            // Each category filters the original input and the results are intersected, so a
            // category with nothing checked narrows nothing. Intersect also drops repeated stamps.
            // Every entry must be an AbstractStampFilterInfo.
            IEnumerable<StampModel> result = (mFilterList[0] as AbstractStampFilterInfo).Filter(stamps).Cast<StampModel>();
            mFilterList.ForEach(info => {
                var filteredList = (info as AbstractStampFilterInfo).Filter(stamps);
                result = result.Intersect(filteredList);
            });
            return result.ToList();
        }
    }
}
