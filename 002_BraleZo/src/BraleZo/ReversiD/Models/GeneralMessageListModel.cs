/*
 * Turns a JSON node into a read-only list of GeneralMessageModel items, one for each element of
 * its "message" array, and reads cup_title_id alongside. Parsing happens once, from the
 * constructor; callers then use MessageCount, the indexer or enumeration over that list.
 */
using System.Collections;
using System.Collections.Generic;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

using SimpleJSON;

namespace BraleZo.ReversiD.Models
{
    public class GeneralMessageListModel : AppModel, IEnumerable
    {
        public bool IsEmptyMessage
        {
            get {
                return MessageCount == 0;
            }
        }

        public int MessageCount
        {
            get {
                return mList.Count;
            }
        }

        public CupTitleId CupTitleId { get; private set; }

        protected List<GeneralMessageModel> mList;

        public GeneralMessageListModel(JSONNode node) {
            Parse(node);
        }

        public GeneralMessageModel this[int index] {
            get {
                return mList[index];
            }
        }

        public IEnumerator GetEnumerator() {
            return new ListEnumerator<GeneralMessageModel>(mList);
        }

        /// <summary>
        /// Reached from the constructor through Parse, so an override runs before a derived class's
        /// constructor body and must not rely on fields that body sets.
        /// </summary>
        protected virtual GeneralMessageModel CreateModel(JSONNode node) {
            return new GeneralMessageModel(node);
        }

        void Parse(JSONNode node) {
            mList = new List<GeneralMessageModel>();

            // A null node or a missing "message" key leaves the list empty and skips ParseInfo, so
            // CupTitleId keeps the enum's default instead of the UNKNOWN fallback.
            if(node == null || node["message"] == null) {
                return;
            }

            var arr = node["message"].AsArray;
            foreach(JSONNode n in arr) {
                var model = CreateModel(n);
                mList.Add(model);
            }

            ParseInfo(node);
        }

        void ParseInfo(JSONNode node) {
            if(node == null) {
                return;
            }

            CupTitleId = ParseEnum<CupTitleId>(node, "cup_title_id", CupTitleId.UNKNOWN);
        }
    }
}
