/*
 * Radio button variant that supplies the Radio clip from the select-menu assets and sets its Type
 * to RADIO.
 */
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Views
{
    public class RadioButton : AbstractCheckableView
    {
        public RadioButton ()
        {
            Type = CheckableType.RADIO;
        }

        override protected pumpkin.display.MovieClip Create()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "Radio");
        }
    }
}
