/*
 * Base for one menu row: a title, a CheckableType fixed at construction, a checked flag and an
 * enabled flag, with IsRadio and IsCheckBox derived from the type. New rows start enabled, and
 * Reset only clears the checked flag.
 */
using System;
using pumpkin.events;

namespace BraleZo.ReversiD.Main.Models {
    public abstract class AbstractSelectMenuInfo : ISelectMenuInfo {
        public CheckableType Type { get; private set; }
        public string Title { get; set; }
        public bool Checked { get; set; }
        public bool ButtonEnabled { get; set; }
        public Content DestinationContent { get; set; }

        public bool IsRadio { get { return Type == CheckableType.RADIO; } }
        public bool IsCheckBox { get { return Type == CheckableType.CHECKBOX; } }

        public AbstractSelectMenuInfo(string title, CheckableType type = CheckableType.UNKNOWN, bool isChecked = false) {
            Title = title;
            Type = type;
            Checked = isChecked;
            ButtonEnabled = true;
        }

        public void Reset() {
            Checked = false;
        }
    }
}
