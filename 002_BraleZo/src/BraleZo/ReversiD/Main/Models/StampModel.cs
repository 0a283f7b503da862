/*
 * Defines two JSON-read records: a stamp with its id, category, time obtained, new flag and
 * how-to-get text, and a stamp category with id, type and label. A stamp counts as obtained only
 * when its get time is positive. Its SetIndex is left for the stamp set to fill in later.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class StampModel : AppModel, IStampInfo
    {
        public StampModel(JSONNode node)
        {
            this.Parse(node);
        }

        public string Id { get; private set; }

        public int CategoryId { get; private set; }

        // 取得済み.
        public double GetTime { get; private set; }

        /// <summary>
        /// A missing or zero get_time means not obtained; 0 gives false, and any positive time
        /// gives true.
        /// </summary>
        public bool IsGet { get { return this.GetTime > .0; } }

        public bool IsNew { get; private set; }

        public string HowToGet { get; private set; }

        /// <summary>
        /// When set, this holds two entries: the set position, then the position within that set.
        /// It stays null for stamps placed in no set.
        /// </summary>
        public int[] SetIndex { get; set; }
        // 0: setId
        // 1: index

        private void Parse(JSONNode node)
        {
            this.Id = ParseJSONValue<string>(node: node, key: "stamp_id");
            // A missing category id becomes -1.
            this.CategoryId = ParseJSONValue<int>(node: node, key: "category_id", defaultValue: -1);
            this.GetTime = ParseJSONValue<double>(node: node, key: "get_time");
            this.IsNew = ParseJSONValue<bool>(node: node, key: "is_new");
            this.HowToGet = ParseJSONValue<string>(node: node, key: "how_to_get");
        }
    } // class

    public class StampCategory : AppModel, IStampCategory
    {
        public StampCategory(JSONNode node)
        {
            this.Parse(node);
        }

        public int Id { get; private set; }
        public int TypeId { get; private set; }
        public string Label { get; private set; }

        private void Parse(JSONNode node)
        {
            // Missing category and type ids become -1.
            this.Id = ParseJSONValue<int>(node: node, key: "category_id", defaultValue: -1);
            this.TypeId = ParseJSONValue<int>(node: node, key: "type_id", defaultValue: -1);
            this.Label = ParseJSONValue<string>(node: node, key: "label");
        }
    } // class

} // namespace
