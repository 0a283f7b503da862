/*
 * Holds one message read from a JSON node: its type, title and text, each set once in the
 * constructor and read-only afterwards.
 */
using System;

using BraleZo.ReversiD.Common;

using SimpleJSON;

namespace BraleZo.ReversiD.Models
{
    public class GeneralMessageModel : AppModel
    {
        public GeneralMessageType Type
        {
            get;
            private set;
        }

        public string Title
        {
            get;
            private set;
        }

        public string Text
        {
            get;
            private set;
        }

        public JSONNode Extra
        {
            get;
            private set;
        }

        public GeneralMessageModel(JSONNode node) {
            Parse(node);
        }

        public override string ToString() {
            return string.Format("[ImmutableBattleMessageModel: Type={0}, Title={1}, Text={2}]", Type, Title, Text);
        }

        /// <summary>
        /// Each read passes a fallback for a missing key: UNKNOWN for the type, and an empty string
        /// for the title and the text.
        /// </summary>
        void Parse(JSONNode node) {
            Type = ParseEnum<GeneralMessageType>(node, "type", GeneralMessageType.UNKNOWN);
            Title = ParseJSONValue<string>(node, "title", string.Empty);
            Text = ParseJSONValue<string>(node, "text", string.Empty);
        }
    }
}
