/*
 * Base for battle-screen footers: subclasses supply the clip through CreateAsset, and AddChildren
 * must run before Layout because Layout reads base_mc.
 */
using pumpkin.display;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
    public abstract class AbstractFooterView : AppDisplayObjectContainer
    {
        MovieClip mBase_mc;

        protected abstract MovieClip CreateAsset();

        public AbstractFooterView ()
        {
        }

        public override void Destroy ()
        {
            base.Destroy ();
        }

        protected override void Layout ()
        {
            base.Layout ();
            LayoutUtils.FitToStageWidth (mAsset_mc);
            // Bottom-aligns by base_mc's height scaled by the asset's scaleX, not by the full
            // asset height.
            mAsset_mc.y = LayoutUtils.STAGE_H - mBase_mc.height * mAsset_mc.scaleX;
        }

        protected virtual void AddChildren ()
        {
            AddAsset (CreateAsset());
            mBase_mc = AsMovieClip (mAsset_mc, "base_mc");
        }
    }
}
