/*
 * Container that hosts one asset clip and adds tween helpers around it. AddAsset makes the
 * container take over the asset's position, so later moves and fades can act on the container.
 * Each helper can first clear existing tweens on the target. It then packs the property, time,
 * delay and transition into a GenericCollection for pumpkin's Tweener and returns the tween
 * object.
 */
using UnityEngine;
using pumpkin.utils;
using pumpkin.display;
using pumpkin.text;
using pumpkin.tweener;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Views {
    public class AppDisplayObjectContainer : DisplayObjectContainer {

        /// <summary>
        /// Null until AddAsset runs, so Asset and AssetAsMovieClip return null before then.
        /// </summary>
        protected DisplayObjectContainer mAsset_mc;

        public DisplayObjectContainer Asset {
            get {
                return this.mAsset_mc;
            }
        }

        /// <summary>
        /// Null when the asset is not a MovieClip.
        /// </summary>
        public MovieClip AssetAsMovieClip {
            get {
                return this.mAsset_mc as MovieClip;
            }
        }

        /**
         * 指定した子表示をMovieClipにキャストしてかえす
         * 子表示がない場合はnull
         */
        public static MovieClip AsMovieClip(DisplayObject target, string name) {
            return target.getChildByName <MovieClip>(name);
        }

        /**
         * 指定した子表示をTextFieldにキャストしてかえす
         * 子表示がない場合はnull
         */
        public static TextField AsTextField(DisplayObject target, string name) {
            return target.getChildByName<TextField>(name);
        }

        /// <summary>
        /// Leaves mAsset_mc unset; subclasses call AddAsset themselves, as ActivityIndicator does.
        /// </summary>
        public AppDisplayObjectContainer() {

        }

        public AppDisplayObjectContainer(MovieClip asset) {

            this.AddAsset(asset);
        }

        /**
         * MovieClipにマウスイベントをロックする
         */
        public virtual void Lock(bool isLock) {
            // Only a MovieClip asset can be locked; other containers are left as they are.
            MovieClip mc = this.mAsset_mc as MovieClip;
            if (mc != null) {
                mc.mouseEnabled = !isLock;
                mc.mouseChildrenEnabled = !isLock;
            }
        }

        public void Scale(DisplayObject target, float newScale) {
            target.scaleX = target.scaleY = newScale;
        }

        /**
        * 指定ターゲットを指定のカラーに変化させるトゥイーンを追加する
        */
        public TweenerObj ColorTo(DisplayObject target, Color color, float time, float delay = 0, bool removedTweens = false) {

            // Clearing first keeps earlier tweens on the target from competing for the same
            // properties.
            if (removedTweens) {
                Tweener.removeTweens(target);
            }

            // A zero duration applies the colour at once and returns null, so callers must allow
            // for a missing tween object.
            if (time == 0) {
                target.colorTransform = color;
                return null;
            }

            GenericCollection data = new GenericCollection();
            data.Add("colorTransform", color);
            data.Add("time", time);
            data.Add("delay", delay);

            return pumpkin.tweener.Tweener.addTween(target, data);
        }

        /**
         * 指定ターゲットを透明から表示させるトゥイーンを追加する
         */
        public TweenerObj FadeIn(DisplayObject target = null, float time = 0.3f, float delay = 0, bool removedTweens = false, string transition = "linear") {

            if (removedTweens) {
                Tweener.removeTweens(target);
            }

            if (target == null) {
                target = this;
            }
            // Alpha is forced to 0 before the target is shown, so the fade always starts from
            // fully transparent.
            target.alpha = 0;
            target.visible = true;

            GenericCollection data = new GenericCollection();
            data.Add("alpha", 1);
            data.Add("time", time);
            data.Add("delay", delay);
            data.Add("transition", transition);

            return pumpkin.tweener.Tweener.addTween(target, data);
        }

        /**
         * 指定ターゲットを透明度を下げるトゥイーンを追加する
         */
        public TweenerObj FadeOut(DisplayObject target = null, float time = 0.1f, float delay = 0, bool removedTweens = false, string transition = "linear") {

            if (removedTweens) {
                Tweener.removeTweens(target);
            }

            if (target == null) {
                target = this;
            }
            // The tween only drives alpha to 0, so the target stays visible at alpha 0 afterwards.
            target.visible = true;

            var data = new GenericCollection();
            data.Add("alpha", 0f);
            data.Add("time", time);
            data.Add("delay", delay);
            data.Add("transition", transition);

            return pumpkin.tweener.Tweener.addTween(target, data);
        }

        /**
         * 指定ターゲットを指定座標まで移動させるトゥイーンを追加する
         */
        public TweenerObj MoveTo(DisplayObject target, float toX, float toY, float time, float delay = 0, bool removedTweens = false, string transition = "easeOutExpo") {
            if (removedTweens) {
                Tweener.removeTweens(target);
            }

            if (target == null) {
                target = this;
            }

            // A non-positive time sets the position at once, and the tween is still added
            // afterwards.
            if (time <= 0) {
                target.x = toX;
                target.y = toY;
            }

            var data = new GenericCollection();
            data.Add("x", toX);
            data.Add("y", toY);
            data.Add("transition", transition);
            data.Add("time", time);
            data.Add("delay", delay);

            return pumpkin.tweener.Tweener.addTween(target, data);
        }

        /**
             * 指定ターゲットを指定スケールまで拡縮変化させるトゥイーンを追加する
             */
        public TweenerObj ScaleTo(DisplayObject target, float toScale, float time, float delay = 0, bool removedTweens = false, string transition = "easeInOutExpo") {

            if (removedTweens) {
                Tweener.removeTweens(target);
            }

            // Unlike FadeIn, FadeOut and MoveTo, a null target here is not replaced by this
            // container.
            GenericCollection data = new GenericCollection();
            data.Add("scaleX", toScale);
            data.Add("scaleY", toScale);
            data.Add("transition", transition);
            data.Add("time", time);
            data.Add("delay", delay);

            return pumpkin.tweener.Tweener.addTween(target, data);
        }

        public TweenerObj ScaleXTo(DisplayObject target, float toScale, float time, float delay = 0, bool removedTweens = false, string transition = "easeInOutExpo") {

            if (removedTweens) {
                Tweener.removeTweens(target);
            }

            GenericCollection data = new GenericCollection();
            data.Add("scaleX", toScale);
            data.Add("transition", transition);
            data.Add("time", time);
            data.Add("delay", delay);

            return pumpkin.tweener.Tweener.addTween(target, data);
        }

        public TweenerObj ScaleYTo(DisplayObject target, float toScale, float time, float delay = 0, bool removedTweens = false, string transition = "easeInOutExpo") {

            if (removedTweens) {
                Tweener.removeTweens(target);
            }

            GenericCollection data = new GenericCollection();
            data.Add("scaleY", toScale);
            data.Add("transition", transition);
            data.Add("time", time);
            data.Add("delay", delay);

            return pumpkin.tweener.Tweener.addTween(target, data);
        }

        /**
         * 指定ターゲットを指定角度まで回転させるトゥイーンを追加する
         */
        public TweenerObj RotateTo(DisplayObject target, float toRotation, float time, float delay = 0, bool removedTweens = false, string transition = "easeInOutExpo") {

            if (removedTweens) {
                Tweener.removeTweens(target);
            }

            GenericCollection data = new GenericCollection();
            data.Add("rotation", toRotation);
            data.Add("transition", transition);
            data.Add("time", time);
            data.Add("delay", delay);

            return pumpkin.tweener.Tweener.addTween(target, data);
        }

        /**
         * 指定ターゲットのトゥイーンを全ての解除する
         */
        public void RemoveTweens(DisplayObject target = null) {
            // With no target given, clears the tweens on this container itself.
            pumpkin.tweener.Tweener.removeTweens(target != null ? target : this);
        }

        /// <summary>
        /// Empty hook for subclasses; the base has nothing to release.
        /// </summary>
        public virtual void Destroy() {

        }

        /// <summary>
        /// Empty hook; ActivityIndicator calls it after AddChildren.
        /// </summary>
        protected virtual void Layout() {

        }

        protected virtual void AddAsset(MovieClip asset = null) {

            // A null asset is replaced by an empty MovieClip, so the container always has a child.
            if (asset == null) {
                mAsset_mc = new MovieClip();
            } else {
                mAsset_mc = asset;
            }
            // Example: an asset at (40, 20) leaves the container at (40, 20) and the asset at (0,
            // 0) inside it.
            this.x = mAsset_mc.x;
            this.y = mAsset_mc.y;
            mAsset_mc.x = mAsset_mc.y = 0;
            this.addChild(mAsset_mc);
        }

        /**
         * 指定ボタンをハイライトさせるか
         */
        protected void UpdateHighlightButtonAt(UIButton btn, bool enabled) {
            // A null button is ignored, so callers can pass buttons that may not exist.
            if (btn == null) {
                return;
            }
            // No container is passed, so the particle is placed on the button's own asset.
            btn.UpdateHighlight(enabled);
        }
    }
}
