/*
 * A select menu entry, radio button or check box by type, with a title, checked state, enabled
 * flag and destination.
 */
namespace BraleZo.ReversiD.Main.Models
{
    public interface ISelectMenuInfo
    {
        CheckableType Type { get; }
        string Title { get; set; }
        bool Checked { get; set; }
        bool ButtonEnabled { get; set; }
        Content DestinationContent { get; set; }

        bool IsRadio { get; }
        bool IsCheckBox { get; }
        void Reset();
    }
}
