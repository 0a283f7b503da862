/*
 * Shared base for check box and radio views. The constructor builds the asset through the virtual
 * Create, then looks up the indicator and a three-part base frame. Checked maps to the indicator's
 * visibility. UpdateLayout stretches the body and moves the bottom piece below it.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Views
{
    public class AbstractCheckableView : AppDisplayObjectContainer, ICheckableView
    {
        public AbstractCheckableView()
        {
            // Create is virtual and runs before a subclass's constructor body, so an override must
            // not rely on fields that the subclass constructor sets.
            AddAsset(Create());
            mIndicator_mc = AsMovieClip(mAsset_mc, "indicator_mc");
            mIndicatorBase_mc = AsMovieClip(mAsset_mc, "indicatorBase_mc");
            mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
            mBaseTop_mc = AsMovieClip(mBase_mc, "top_mc");
            mBaseBody_mc = AsMovieClip(mBase_mc, "body_mc");
            mBaseBottom_mc = AsMovieClip(mBase_mc, "bottom_mc");
        }

        public bool Checked {
            get { return mIndicator_mc.visible; }
            set { mIndicator_mc.visible = value; }
        }

        public void UpdateLayout(float bodyH)
        {
            mBaseBody_mc.height = bodyH;
            // Overlaps the body by one unit. A body at y 20 with height 100 puts the bottom at
            // 119.
            mBaseBottom_mc.y = (mBaseBody_mc.y + mBaseBody_mc.height) - 1;
        }

        public CheckableType Type
        {
            get; set;
        }

        virtual protected pumpkin.display.MovieClip Create()
        {
            // Returns null here, so each subclass must override it to supply the asset.
            return null;
        }


		protected pumpkin.display.MovieClip mIndicator_mc;
		protected pumpkin.display.MovieClip mIndicatorBase_mc;
        protected pumpkin.display.MovieClip mBase_mc;
        protected pumpkin.display.MovieClip mBaseTop_mc;
        protected pumpkin.display.MovieClip mBaseBody_mc;
        protected pumpkin.display.MovieClip mBaseBottom_mc;

    }
}
