/*
 * Parses one result message: its type, title, text and an optional array of link buttons. Each
 * missing key falls back to a default: UNKNOWN for the type and empty text for the strings.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using SimpleJSON;

namespace BraleZo.ReversiD.Models
{
    public class ResultMessageModel : AppModel, IMessage
    {
        public ResultMessageModel(JSONNode node)
        {
            Parse(node);
        }

        public ResultMessageType Type { get; private set; }
        public string Title { get; private set; }
        public string Text { get; private set; }
        public JSONNode Extra { get; private set; }
        public List<ButtonLinkInfo> ButtonInfoList { get; private set; }
        public bool HasButtonInfoList
        {
            get
            {
                // The ?. operator makes a null list count as having no buttons, and Parse always
                // assigns a list.
                return ButtonInfoList?.Count > 0;
            }
        }

        private void Parse(JSONNode node)
        {
            Type = ParseEnum<ResultMessageType>(node, "type", ResultMessageType.UNKNOWN);
            Title = ParseJSONValue<string>(node, "title", string.Empty);
            Text = ParseJSONValue<string>(node, "text", string.Empty);

            this.ButtonInfoList = new List<ButtonLinkInfo>();

            // Every button entry becomes a ButtonLinkInfo. An entry with an unrecognised link is
            // still added after ButtonLinkInfo logs its error.
            if (ValidateJSONValue(node, "button"))
            {
                var buttonNode = node["button"].AsArray;
                for (int i = 0; i < buttonNode.Count; i++)
                {
                    this.ButtonInfoList.Add(new ButtonLinkInfo(buttonNode[i]));
                }
            }
        }
    }
}
