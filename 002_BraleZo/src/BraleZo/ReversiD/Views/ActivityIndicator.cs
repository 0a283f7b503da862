/*
 * Shows a loading animation chosen by style. The constructor picks a clip name, builds the clip
 * from the embedded assets and keeps it as mc. StartAnimation shows and plays the clip, and
 * StopAnimation hides and stops it.
 */
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using pumpkin.display;

namespace BraleZo.ReversiD.Views {
    /// データロード、保存時に表示するインジケータ。
    public class ActivityIndicator : AppDisplayObjectContainer {

        public ActivityIndicator (ActivityIndicatorStyle style = ActivityIndicatorStyle.PIECE_WHITE) {
            this.mStyle = style;
            // AddChildren has to run before Layout and before the animation methods, because those
            // use mc.
            AddChildren ();
            Layout ();
        }

        public void StartAnimation () {
            this.visible = true;
            this.mc.play ();
        }

        public void StopAnimation () {
            this.visible = false;
            this.mc.stop ();
        }

        private ActivityIndicatorStyle mStyle;
        private MovieClip mc;

        public override void Destroy () {
            base.Destroy ();
        }

        private void AddChildren () {

            string file = null;
            switch (this.mStyle) {
                case ActivityIndicatorStyle.LOADING:
                    file = "Loading";
                    break;
                case ActivityIndicatorStyle.PIECE_WHITE:
                    file = "ActivityIndicator";
                    break;
                case ActivityIndicatorStyle.PIECE_BLACK:
                    file = "ActivityIndicator_black";
                    break;
            }

            // AddAsset stores the clip in mAsset_mc and adds it as a child; mc is the same object
            // seen as a MovieClip.
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, file));
            this.mc = this.mAsset_mc as MovieClip;
        }
    }
}
