/*
 * Plays the class-down label animation. The constructor loads the "ClassDownView" clip, scales the
 * icon container and asset, and hides itself. StartAnimation pops the icon container back to its
 * saved scale, plays a sound and fades the colour from grey to white. It then drops each "c_i_mc"
 * child into place in a stagger. When the last child's move finishes, the whole asset fades out
 * and slides 50 down before completion is called.
 */
using pumpkin.display;
using pumpkin.tweener;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Views.ClassMatch.StageEffect
{
    /// <summary>
    /// クラスダウン ラベルエフェクト
    /// </summary>
    public class ClassDownLabelEffect : AppDisplayObjectContainer, IClassChangeLabelEffect
    {
        /// <summary>
        /// Kept at MIN_SCALE; StartAnimation saves that scale and regrows the container to it from
        /// 0.
        /// </summary>
        private AppDisplayObjectContainer mIconContainer_mc;

        public ClassDownLabelEffect()
        {
            // インスタンス作成
            mIconContainer_mc = new AppDisplayObjectContainer();

            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "ClassDownView"));

            Scale(mIconContainer_mc, LayoutUtils.MIN_SCALE);
            Scale(mAsset_mc, LayoutUtils.MAX_SCALE);
            visible = false;
        }

        public void StartAnimation(System.Action completion)
        {
            visible = true;

            // save earlier config
            float scaleX = mIconContainer_mc.scaleX;
            // set new config
            Scale(mIconContainer_mc, 0);
            // do effect
            ScaleTo(mIconContainer_mc, scaleX, 0.3f, 0.1f, false, "easeInOutExpo");

            AudioManager.PlayAudioEvent("sfx_sys056_s");

            // Colorエフェクト
            this.colorTransform = ColorUtils.HexToColor(0x666666);  // 初期設定
            this.ColorTo(this, UnityEngine.Color.white, 0.6f, 0.5f, false);

            // Children are looked up as c_1_mc through c_n_mc, with n taken from numChildren, so
            // every child must follow that naming.
            int i, n = mAsset_mc.numChildren;
            for (i = 1; i <= n; i++)
            {
                var cursor = AsMovieClip(mAsset_mc, "c_" + i + "_mc");

                // Stagger delay in seconds: i = 1 gives 0.5, and i = 3 gives 0.66.
                var offset = ((i - 1) * 0.08f) + 0.5f;
                // 初期値
                cursor.visible = false;
                cursor.scaleX = 1.1f;
                cursor.scaleY = 1.5f;
                FadeIn(cursor, 0.1f, offset, false, "linear");
                // The move target is read before the y -= 150 below, so each cursor starts 150
                // higher and slides down to its laid-out position.
                var t = MoveTo(cursor, cursor.x, cursor.y, 0.4f, offset, false, "easeInOutCubic");
                ScaleTo(cursor, 1f, 0.4f, offset, false, "easeInOutCubic");
                cursor.y -= 150;

                // 最後処理
                if (i == n)
                {
                    // Only the last cursor, which has the largest delay, hooks the finish, so the
                    // fade-out and slide start after all drops are done.
                    t.OnComplete(() =>
                    {
                        // ２カ所にアニメーションをかけてるので、ラストのみ消す
                        FadeOut(mAsset_mc, 0.6f, 0, false, "linear");
                        // ラストに完了
                        MoveTo(mAsset_mc, mAsset_mc.x, mAsset_mc.y + 50, 0.8f, 0, false, "easeInOutCubic").OnComplete(() =>
                        {
                            completion();
                        });
                    });
                }
            }
        }
    }
}
