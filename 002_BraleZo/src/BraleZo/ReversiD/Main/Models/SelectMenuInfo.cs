/*
 * Three concrete menu rows that differ only in the CheckableType passed to the base.
 * SelectMenuInfo takes any type, while the other two are fixed to CHECKBOX or RADIO.
 */
using pumpkin.events;

namespace BraleZo.ReversiD.Main.Models {
    public class SelectMenuInfo : AbstractSelectMenuInfo {
        public SelectMenuInfo(string title, CheckableType type = CheckableType.UNKNOWN, bool isChecked = false) : base(title, type, isChecked) {}
    }

    public class CheckBoxInfo : AbstractSelectMenuInfo {
        public CheckBoxInfo(string title, bool isChecked = false) : base(title, CheckableType.CHECKBOX, isChecked) {}
    }

    public class RadioButtonInfo : AbstractSelectMenuInfo {
        public RadioButtonInfo(string title, bool isChecked = false) : base(title, CheckableType.RADIO, isChecked) {}
    }
}
