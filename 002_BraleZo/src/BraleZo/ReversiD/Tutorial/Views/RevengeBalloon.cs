/*
 * Shows a "revenge" balloon clip taken from the first-play battle asset on the overlay layer.
 * Create adds it hidden with its inner clip held on frame 1. Show pops the inner clip in with a
 * bouncing scale and then holds for one second. Remove fades the whole container out and takes it
 * off the display list. Show and Remove only return IEnumerators, so nothing happens until the
 * caller runs them.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using pumpkin.display;

namespace BraleZo.ReversiD.Tutorial.Views
{
    public class RevengeBalloon : DisplayObjectContainer
    {
        internal MovieClip asset;
        private MovieClip innerAsset;

        private RevengeBalloon(MovieClip mc)
        {
            asset = mc;
            addChild(asset);
            // The first child is the clip that gets scaled; the outer asset keeps its own scale.
            innerAsset = asset.getChildAt(0) as MovieClip;
            visible = false;
            innerAsset.gotoAndStop(1);
        }

        public static RevengeBalloon Create()
        {
            var a = new RevengeBalloon(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY, "revenge"));
            UniSWFUtils.AddToDisplayList(a, true, Layer.OVERLAY);
            return a;
        }

        public IEnumerator Show()
        {
            return Routine2.Serial(
                BalloonAnimation(),
                Routine2.Wait(1f)
            );
        }

        protected IEnumerator BalloonAnimation()
        {
            // Bounce-eases the inner clip's scale from 0.11 to 0.63. The balloon becomes visible
            // only when the tween starts, so it never appears at its old scale.
            return Tween.Create(0.11f, 0.63f, 0.4f, 0f, Easing.easeOutBounce)
                .OnStart(() =>
                {
                    visible = true;
                })
                .OnUpdate((float v) =>
                {
                    innerAsset.scaleY = innerAsset.scaleX = v;
                })
                .ToRoutine();
        }

        public IEnumerator Remove()
        {
            // Fades the container alpha from 1 to 0, then detaches it through Destroy.
            return Routine2.Serial(
                Tween.Create(1, 0, 0.2f, 0f, Easing.easeInOutExpo).OnUpdate((float v) =>
                {
                    alpha = v;
                }).ToRoutine(),
                Routine2.Func(Destroy)
            );
        }

        public void Destroy()
        {
            UniSWFUtils.RemoveFromDisplayList(this);
        }
    }
}
