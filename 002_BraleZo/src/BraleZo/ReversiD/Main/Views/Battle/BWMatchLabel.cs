/*
 * Serves as the base for the team panel's labels. It stores the team and creates a name text whose
 * color depends on the team; subclasses add that text themselves.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.tweener;

namespace BraleZo.ReversiD.Main.Views.Battle
{
    //-------------------------------------------------------------------------
    // BWMatchLabel
    //-------------------------------------------------------------------------
    public class BWMatchLabel : AppDisplayObjectContainer
    {
        /// <summary>
        /// Read by subclasses to choose tint, color or piece color for the W or other team.
        /// </summary>
        protected BWMatchTeam mTeam;

        protected UnityTTFBitmapTextField mName_txt;

        public BWMatchLabel(BWMatchTeam team) {
            mTeam = team;
        }

        public override void Destroy() {
            base.Destroy();
        }

        /// <summary>
        /// Dark text (0x222222) is used for team W and light text (0xcccccc) otherwise. The field
        /// is placed and given a width but not added to any parent, so the caller must add it.
        /// </summary>
        protected UnityTTFBitmapTextField CreateNameLabel(float toX, float toY, float maxWidth = 330) {

            UnityEngine.Color nameHalfColor = mTeam == BWMatchTeam.W ? ColorUtils.HexToColor(0x222222) : ColorUtils.HexToColor(0xcccccc);
            var nameTextFormat = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, nameHalfColor, 32, TextFieldAlign.LEFT, true, 1.2f);
            var titleName_txt = ReversidText.CreateField(nameTextFormat);
            titleName_txt.x = toX;
            titleName_txt.y = toY;
            titleName_txt.width = maxWidth;
            return titleName_txt;
        }
    }
}
