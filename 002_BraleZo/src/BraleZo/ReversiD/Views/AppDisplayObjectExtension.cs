using pumpkin.display;
using pumpkin.text;

namespace BraleZo.ReversiD.Views {
    /// <summary>
    /// AppDisplayObjectContainer's child lookups in the form the views call them on a display
    /// object (mBody_mc.AsMovieClip("close_btn")).
    /// </summary>
    public static class AppDisplayObjectExtension {

        public static MovieClip AsMovieClip(this DisplayObject target, string name) {
            return AppDisplayObjectContainer.AsMovieClip(target, name);
        }

        public static TextField AsTextField(this DisplayObject target, string name) {
            return AppDisplayObjectContainer.AsTextField(target, name);
        }
    }
}
