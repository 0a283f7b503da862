/*
 * Provides the bottom bar of a selection menu whose buttons depend on the SelectMenuFooterType
 * given to the constructor. The options are a close button, a complete button, or reset and
 * complete side by side. Callers wire up behaviour by assigning the public callback fields after
 * construction. Each click handler checks its field for null, so pressing a button whose callback
 * is unassigned does nothing. Destroy tears down whichever buttons were created and clears all
 * three callbacks.
 */
namespace BraleZo.ReversiD.Main.Views
{
    using pumpkin.display;
    using pumpkin.utils;
    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.UIControls;
    using BraleZo.ReversiD.Utils;
    using BraleZo.ReversiD.Views;

    public class SelectMenuFooter : AppDisplayObjectContainer
    {
        public SelectMenuFooter(SelectMenuFooterType type)
        {
            // mType is stored before AddChildren because the switch there chooses the buttons from
            // it.
            this.mType = type;
            this.AddChildren();
            this.Layout();
        }

        public override void Destroy()
        {
            this.DestroyButtons();
            base.Destroy();
        }

        public void DisableResetButton()
        {
            // Only a RESET_COMPLETE footer has a reset button, so for the other types this call
            // does nothing.
            if (this.mResetButton == null)
            {
                return;
            }
            this.mResetButton.Enabled = false;
        }

        private void AddChildren()
        {
            var asset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "Footer");
            this.mBase_mc = AsMovieClip(asset_mc, "base_mc");
            // The tab menu base clip inside the asset is kept but hidden right away.
            this.mBase_mc.visible = false;
            AddAsset(asset_mc);

            // A type outside these three cases adds no button, which leaves every button field
            // null.
            switch (mType)
            {
                case SelectMenuFooterType.CLOSE:
                    this.AddCloseButton();
                    break;
                case SelectMenuFooterType.COMPLETE:
                    this.AddCompleteButton();
                    break;
                case SelectMenuFooterType.RESET_COMPLETE:
                    this.AddResetAndCompleteButton();
                    break;
            }
        }

        private void AddCloseButton()
        {
            var btnAsset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "Button_Close");
            this.mAsset_mc.addChild(btnAsset_mc);
            this.mCloseButton = new UIShiftDownButton(btnAsset_mc, (sender) =>
            {
                if (this.CloseCallback != null)
                {
                    this.CloseCallback();    
                }
            });
        }

        private void AddCompleteButton()
        {
            var btnAsset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "Button_Complete");
            this.mAsset_mc.addChild(btnAsset_mc);
            this.mCompleteButton = new UIShiftDownButton(btnAsset_mc, (sender) =>
            {
                if (this.CompleteCallback != null)
                {
                    this.CompleteCallback();    
                }
            });
        }

        private void AddResetAndCompleteButton()
        {
            var resetAsset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "Button_Reset_S");
            this.mAsset_mc.addChild(resetAsset_mc);
            this.mResetButton = new UIShiftDownButton(resetAsset_mc, (sender) =>
            {
                if (this.ResetCallback != null)
                {
                    this.ResetCallback();
                }
            });

            var completeAsset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "Button_Complete_S");
            this.mAsset_mc.addChild(completeAsset_mc);
            this.mCompleteButton = new UIShiftDownButton(completeAsset_mc, (sender) =>
            {
                if (this.CompleteCallback != null)
                {
                    this.CompleteCallback();
                }
            });
            // The complete button is shifted right by exactly the reset button's width, so the two
            // sit next to each other with reset on the left.
            completeAsset_mc.x = this.mResetButton.Asset.width;
        }

        private void DestroyButtons()
        {
            // Each button is null-checked because only the ones matching the footer type were
            // created. Nulling them means a second call skips them.
            if (this.mResetButton != null)
            {
                this.mResetButton.Destroy();
                this.mResetButton = null;
            }

            if (this.mCompleteButton != null)
            {
                this.mCompleteButton.Destroy();
                this.mCompleteButton = null;
            }

            if (this.mCloseButton != null)
            {
                this.mCloseButton.Destroy();
                this.mCloseButton = null;
            }

            // Clearing the callbacks drops the references to the caller's handlers.
            this.ResetCallback = null;
            this.CompleteCallback = null;
            this.CloseCallback = null;
        }

        /// <summary>
        /// Each callback is read when its button is pressed, not when the button is built, so it
        /// can be assigned at any time.
        /// </summary>
        public System.Action CompleteCallback;
        public System.Action ResetCallback;
        public System.Action CloseCallback;

        private UIShiftDownButton mCloseButton;
        private UIShiftDownButton mCompleteButton;
        private UIShiftDownButton mResetButton;
        private SelectMenuFooterType mType;
        /// <summary>
        /// タブメニューのベース部分
        /// </summary>
        private MovieClip mBase_mc;
    }
}
