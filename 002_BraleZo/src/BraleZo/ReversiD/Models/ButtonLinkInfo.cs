/*
 * Reads a message button's display name and link keyword from JSON and maps the keyword to the
 * Content screen the button leads to.
 */
using SimpleJSON;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Models
{
    public class ButtonLinkInfo : AppModel
    {
        public string Name { get; private set; }
        public string Link { get; private set; }
        public Content ToContent { get; private set; }

        public ButtonLinkInfo(JSONNode node)
        {
            this.Parse(node);
        }

        private void Parse(JSONNode node)
        {
            Name = ParseJSONValue<string>(node, "name", string.Empty);
            Link = ParseJSONValue<string>(node, "link", string.Empty);
            // Only "gacha" and "event" are mapped. Any other link, including an empty one from a
            // missing key, logs an error and leaves ToContent at the enum's default value.
            switch (Link)
            {
                case "gacha":
                    ToContent = Content.GACHA_TOP;
                    break;

                case "event":
                    ToContent = Content.VS_CPU_TOP;
                    break;

                default:
                    UnityEngine.Debug.LogErrorFormat("Invalid link : {0}", Link);
                    break;
            }
        }
    }
}
