/*
 * Shows a class-match icon whose frame is chosen by the integer value of a ClassMatchId, with an
 * optional class-rank badge taken from a named child clip. Create always builds the asset at the
 * UNKNOWN class, and the constructor's call to Show then jumps to the requested frame.
 * GetBaseWidth measures the icon with the badge hidden.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views
{
    public class ClassMatchIconView : AppDisplayObjectContainer
    {
        private MovieClip mIcon_mc;

        private ClassMatchIconView(MovieClip asset) : base(asset)
        {
        }

        private ClassMatchIconView(MovieClip asset, ClassMatchId classId, string lastClassRankId) : base(asset)
        {
            Show(classId, lastClassRankId);
        }

        public static ClassMatchIconView Create(ClassMatchId lastClassId, string classRankId = null)
        {
            // The asset is built for UNKNOWN; the real class frame is chosen by Show, which the
            // constructor calls.
            var asset = IconFactory.Class(ClassMatchId.UNKNOWN);
            return new ClassMatchIconView(asset, lastClassId, classRankId);
        }

        public void Show(ClassMatchId classId, string lastClassRankId = null)
        {
            var movie = (MovieClip) mAsset_mc;
            var frame = (int) classId;
            // An out-of-range frame is only logged; gotoAndStop is still called with it.
            if (frame > movie.totalFrames)
            {
                UnityEngine.Debug.LogError("ClassMatchIcon frame is too short." + classId + "\n");
            }
            movie.gotoAndStop(frame);
            AddClassRankIcon(lastClassRankId);
        }


        public override void Destroy()
        {
            base.Destroy();
        }


        public float GetBaseWidth()
        {
            // Hides the badge briefly so the measured width leaves it out. The badge is made
            // visible again afterwards even if it was hidden before.
            if (mIcon_mc != null)
            {
                mIcon_mc.visible = false;
            }

            var width = this.width;

            if (mIcon_mc != null)
            {
                mIcon_mc.visible = true;
            }

            return width;
        }


        private void AddClassRankIcon(string lastClassRankId)
        {
            // If the asset has no "Icon_ClassRanking" child, no badge is shown, and GetBaseWidth
            // then measures the whole icon.
            mIcon_mc = AsMovieClip(mAsset_mc, "Icon_ClassRanking");
            if (mIcon_mc == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(lastClassRankId))
            {
                // A null or empty rank id falls back to frame 101; any other value is used as a
                // frame label.
                mIcon_mc.gotoAndStop(101);
            }
            else
            {
                mIcon_mc.gotoAndStop(lastClassRankId);
            }

            mAsset_mc.addChild(mIcon_mc);
        }
    }
}
