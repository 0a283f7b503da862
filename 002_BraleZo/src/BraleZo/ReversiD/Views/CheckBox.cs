/*
 * Check box variant that supplies the CheckBox clip from the select-menu assets and sets its Type
 * to CHECKBOX.
 */
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Views
{
    public class CheckBox : AbstractCheckableView
    {
        public CheckBox()
        {
            Type = CheckableType.CHECKBOX;
        }

        override protected pumpkin.display.MovieClip Create()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "CheckBox");
        }
    }
}
