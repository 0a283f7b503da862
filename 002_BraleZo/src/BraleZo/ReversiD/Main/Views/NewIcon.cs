/*
 * A "new" marker whose library clip depends on the icon type; it can blink and never takes mouse
 * events. An unknown type logs a warning and falls back to an empty asset.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views {
    public class NewIcon : BlinkView {
        public NewIcon(NewIconType type, bool enabledBlink = true) {
            AddChildren(type, enabledBlink);
        }

        public override void Destroy() {
            base.Destroy();
        }

        private void AddChildren(NewIconType type, bool enabledBlink) {
            switch (type) {
                case NewIconType.CARD:
                    AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "PieceNewIcon"));
                    break;
                case NewIconType.TAB:
                    AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TAB_BAR, "NewIcon"));
                    break;
                case NewIconType.CELL:
                    AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "NewIcon_L"));
                    break;
                default:
                    Debug.LogWarning("NewIconType is invalid.\n");
                    AddAsset(null);
                    break;
            }
            //
            if (enabledBlink) {
                // Blink is set up right after the asset is added, so it applies to the chosen
                // clip.
                BlinkAlpha(3, 0.0f, 1.0f);
            }
            //
            (mAsset_mc as MovieClip).mouseEnabled = false;
        }
    }
}
