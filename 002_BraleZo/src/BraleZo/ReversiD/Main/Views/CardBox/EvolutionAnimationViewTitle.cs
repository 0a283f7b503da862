/*
 * Shows the evolution title banner. Its asset is chosen by evolution type and card rarity from the
 * CARD_EVOLVE library. The view starts hidden and is shown when StartAnimation fades it in. Four
 * parts, c_1 through c_4, then drop into place one after another.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.tweener;
using pumpkin.utils;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class EvolutionAnimationViewTitle : AppDisplayObjectContainer
    {
        public EvolutionAnimationViewTitle(ImmutableCardModel evolutionCard, EvolutionType evoType)
        {
            // Suffixes stack: a COMBAT evolution into an S_plus card uses
            // "EvolutionAnimationViewTitle_Combat_S".
            var className = "EvolutionAnimationViewTitle";
            if(evoType == EvolutionType.COMBAT) {
                className += "_Combat";
            }
            if(evolutionCard.RarityType == RarityType.S_plus)
            {
                className += "_S";
            }
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_EVOLVE, className));
            Layout();

            visible = false;
            (mAsset_mc as MovieClip).mouseEnabled = false;

        }
        public override void Destroy()
        {
            base.Destroy();
        }

        public void StartAnimation()
        {
            FadeIn(this, 0.2f, 0f, false, "linear");
            AnimateTitle();
        }

        private void AnimateTitle()
        {
            mAsset_mc.visible = true;
            GenericCollection param = null;
            // Each part's current x and y are stored as tween targets before it is moved to x 0,
            // 40 down and scale 4, so it flies back to its laid-out place. Delays run 0.2, 0.3,
            // 0.4 and 0.5 s, and each part stays hidden until its tween starts.
            for (var i = 1; (i <= 4); ++i) {
                var chara = AsMovieClip(mAsset_mc, ("c_" + (i + "_mc")));
                chara.alpha = 0;
                Scale(chara, 4);
                chara.visible = false;
                param = new GenericCollection();
                param.Add("alpha", 1);
                param.Add("x", chara.x);
                param.Add("y", chara.y);
                param.Add("scaleX", 1);
                param.Add("scaleY", 1);
                param.Add("transition", "easeOutExpo");
                param.Add("time", 0.3f);
                param.Add("delay", ((i * 0.1f) + 0.1f));
                Tweener.addTween(chara, param).OnStartWithTarget((DisplayObject target)=>{
                    target.visible = true;
                });
                chara.y = (chara.y + 40);
                chara.x = 0;
            }
        }

	}
}
