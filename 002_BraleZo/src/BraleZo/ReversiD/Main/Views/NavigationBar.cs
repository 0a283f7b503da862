/*
 * Builds the top navigation bar from the embedded NavigationBar clip: a left group with the back
 * button, the title and an invisible tap area, a sub-title, and a detail container for one
 * optional right-side item. The constructor runs AddChildren, InitButton and Layout in that order,
 * so subclasses that override AddChildren can call SetRightItem once the base clips exist. A tap
 * on the left group passes this bar to the callback given at construction. Title, Hidden,
 * IsBackable and HiddenBackButton change the visibility, position and lock state of those clips,
 * and Destroy tears the owned children down only once.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    using pumpkin.display;
    using pumpkin.swf;
    public class NavigationBar : AppDisplayObjectContainer {
        /// <summary>
        /// Title x positions: TITLE_X_1 when no back button is shown, TITLE_X_2 when it is, which
        /// leaves room for the button.
        /// </summary>
        private const float TITLE_X_1 = 10;
        private const float TITLE_X_2 = 120;

        protected MovieClip mContainer_mc;
        protected NavigationBarTitle mTitle_mc;
        protected NavigationBarSubTitle mSubTitle_mc;

        protected MovieClip mBack_btn;
        protected MovieClip mBase_mc;

        private Action<NavigationBar> mSelectedCallback;
        private bool mHidden;
        /// <summary>
        /// Set by the first Destroy so that later calls return at once.
        /// </summary>
        private bool mDestroy;
        private UIButton mButton;
        private MovieClip mLeft_mc;
        protected AppDisplayObjectContainer mDetail_mc;
        protected NavigationBarRightItem mRightItem_mc;
        private NavigationBarStyle mStyle = NavigationBarStyle.BROWN;

        #region properties
        public bool Locked { get; private set; }

        public NavigationBarStyle Style {
            get {
                return mStyle;
            }

            set {
                // UNKNOWN keeps the previous style and base frame.
                if (value == NavigationBarStyle.UNKNOWN) {
                    return;
                }

                mStyle = value;

                // The style value is used as a frame number of mBase_mc, and a value past the
                // clip's frames falls back to frame 1; for example, style 5 on a 3-frame clip
                // shows frame 1.
                var style = (int)mStyle;
                var totalFrames = mBase_mc.totalFrames;
                var frame = (style > totalFrames) ? 1 : style;
                mBase_mc.gotoAndStop(frame);

                mTitle_mc.Asset.x = 0;
            }
        }

        public bool ShadowHidden {
            set {
                var shadow_mc = AsMovieClip(mBase_mc, "shadow_mc");
                shadow_mc.visible = !value;
            }
        }

        public NavigationBarTitleIcon TitleIcon {
            get {
                return mTitle_mc.Icon;
            }

            set
            {
                mTitle_mc.UpdateIcon(value);
            }
        }

        public Color TitleColor {
            get
            {
                return mTitle_mc.TitleColor;
            }

            set
            {
                mTitle_mc.TitleColor = value;
            }
        }

        public virtual bool IsBackable {
            get {
                return mButton.Enabled;
            }

            set {
                // While the back button is scaled to zero, this setter changes nothing, so
                // IsBackable cannot re-enable a hidden button.
                if (HiddenBackButton) {
                    return;
                }

                mButton.Enabled = value;
                mBack_btn.visible = value;

                mTitle_mc.x = !value ? TITLE_X_1 : TITLE_X_2;
            }
        }

        public string SubTitle {
            get {
                return "TODO";
            }

            set
            {
                mSubTitle_mc.Text = value;
            }
        }

        public string Title {
            get
            {
                return mTitle_mc.Text;
            }

            set {
                // A null title hides the title and the whole bar asset, while any non-null string,
                // even an empty one, shows them again.
                if (value == null) {
                    mTitle_mc.Text = string.Empty;
                    Hidden = true;
                    return;
                }

                mTitle_mc.Text = value;
                Hidden = false;
            }
        }

        public bool Hidden {
            get {
                return mHidden;
            }

            set {
                mHidden = value;

                mTitle_mc.visible = !mHidden;
                mAsset_mc.visible = !mHidden;
            }
        }

        public bool HiddenBackButton {
            get
            {
                // A zero horizontal scale is the hidden marker that the setter writes, so
                // visibility is not consulted here.
                return mBack_btn.scaleX == 0;
            }

            set
            {
                // Hiding also locks the bar, but showing again does not unlock it, so Locked stays
                // true until Lock(false) is called.
                if (value) {
                    Lock(true);
                }

                Scale(mBack_btn, value ? 0 : 1);
            }
        }
        public bool HiddenDetail {
            get {
                // This getter returns the hidden state, the same as what the setter takes.
                return !mDetail_mc.visible;
            }

            set {
                mDetail_mc.visible = !value;
            }
        }
        
        public float ResizedScale {
          get {
            // The horizontal scale that FitToStageWidth applied in Layout.
            return mAsset_mc.scaleX;
          }
        }
        #endregion

        public NavigationBar(Action<NavigationBar> selectedCallback) {
            mSelectedCallback = selectedCallback;

            // AddChildren must come first, because InitButton needs mLeft_mc and Layout needs
            // mAsset_mc; an override of AddChildren runs here, before the derived constructor
            // body.
            AddChildren();
            InitButton();
            Layout();
        }

        #region public override
        public override void Destroy() {
            // Repeated calls return here, so the children are destroyed only once.
            if (mDestroy) {
                return;
            }

            mDestroy = true;

            mTitle_mc.Destroy();
            mSubTitle_mc.Destroy();

            mButton.Destroy();

            RemoveRightItem();

            base.Destroy();
        }

        public virtual void UpdateUserData(ImmutableUserModel user) { }

        public override void Lock(bool isLock = true) {
            base.Lock(isLock);
            Locked = isLock;
        }

        public void Animate() {
            // Starts the asset one height above its rest position and tweens y back to 0 with an
            // easeOutExpo curve.
            mAsset_mc.y = -mAsset_mc.height;
            MoveTo(mAsset_mc, mAsset_mc.x, 0, 0.15F, 0F, false, "easeOutExpo");
        }

        public void SetRightItem(NavigationBarRightItem newItem_mc = null, float y = 12) {
            // Any previous right item is destroyed first, so the bar holds at most one.
            RemoveRightItem();

            // A null argument falls back to CreateDefaultRightBarItem, and if that is null too,
            // the bar is left with no right item.
            newItem_mc = newItem_mc ?? CreateDefaultRightBarItem();
            if (newItem_mc == null) {
                // nop
                return;
            }

            newItem_mc.y = y;

            mRightItem_mc = newItem_mc;
            // The item goes into mDetail_mc, so HiddenDetail shows or hides it along with the rest
            // of the detail group.
            mDetail_mc.addChild(mRightItem_mc);
        }

        public T GetRightBarItem<T>() where T : NavigationBarRightItem {
            if (mRightItem_mc == null) {
                return null;
            }

            // Returns null both when there is no item and when the item is not a T.
            return mRightItem_mc as T;
        }
        #endregion

        #region override
        protected override void Layout() {
            LayoutUtils.FitToStageWidth(mAsset_mc);

            base.Layout();
        }

        /// <summary>
        /// The base bar has no default right item; subclasses override this to supply one.
        /// </summary>
        protected virtual NavigationBarRightItem CreateDefaultRightBarItem() {
            return null;
        }

        protected virtual void AddChildren() {
            mAsset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "NavigationBar");
            addChild(mAsset_mc);

            mContainer_mc = AsMovieClip(mAsset_mc, "container_mc");

            mBase_mc = AsMovieClip(mContainer_mc, "base_mc");
            // Stopped so that only the Style setter picks the base frame.
            mBase_mc.stop();

            mLeft_mc = AsMovieClip(mContainer_mc, "left_mc");

            mBack_btn = AsMovieClip(mLeft_mc, "back_btn");

            var buttonArea_mc = AsMovieClip(mLeft_mc, "btnArea_mc");
            // The tap area is transparent and is widened to this container's width at this point.
            buttonArea_mc.alpha = 0F;
            buttonArea_mc.width = width;

            AddTitle();

            mDetail_mc = new AppDisplayObjectContainer();
            mContainer_mc.addChild(mDetail_mc);

            mSubTitle_mc = new NavigationBarSubTitle(AsMovieClip(mContainer_mc, "subTitle_mc"));
            mContainer_mc.addChild(mSubTitle_mc);
        }

        protected void RemoveRightItem() {
            // Does nothing when there is no item; otherwise it destroys, detaches and clears the
            // item so the next SetRightItem starts empty.
            if (mRightItem_mc != null) {
                mRightItem_mc.Destroy();
                mDetail_mc.removeChild(mRightItem_mc);
                mRightItem_mc = null;
            }
        }
        #endregion

        #region add
        private void AddTitle() {
            mTitle_mc = new NavigationBarTitle();
            mTitle_mc.x = TITLE_X_1;
            mTitle_mc.y = 0F;

            mLeft_mc.addChild(mTitle_mc);
        }

        private void InitButton() {
            // The whole left group acts as the button, and a tap calls the constructor callback
            // with this bar.
            mButton = new UIButton(mLeft_mc,
                (sender) => {
                    mSelectedCallback(this);
                },
                null
            );

            mButton.DisabledColor = Color.white;
        }
        #endregion
    }
}
