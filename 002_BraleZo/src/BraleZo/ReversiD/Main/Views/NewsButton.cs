/*
 * A news button that calls its select callback when pressed. It shows a new icon while the user
 * summary reports a news update. It subscribes to UserManager's user data event in the constructor
 * and checks the flag again on each update, so the icon follows the server state. Destroy
 * unsubscribes and releases the button and icon.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using System;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.swf;
using pumpkin.text;

namespace BraleZo.ReversiD.Main.Views
{
    public class NewsButton : AppDisplayObjectContainer
    {
        //
        private System.Action mSelectCallback = null;
        //
        private UIShiftDownButton mButton = null;
        private NewIcon mNewIcon_mc = null;

        public NewsButton(System.Action selectCallback)
        {
            mSelectCallback = selectCallback;
            //
            AddChildren();
            // Subscribed after AddChildren so the handler never runs before the asset and icon
            // logic exist.
            UserManager.Instance.UpdateUserDataEvent += OnUpdateUserData;
            Layout();
        }

        public override void Destroy()
        {
            UserManager.Instance.UpdateUserDataEvent -= OnUpdateUserData;
            //
            if (mButton != null)
            {
                mButton.Destroy();
                mButton = null;
            }

            RemoveNewIcon();
            base.Destroy();
            
        }
        
        protected override void Layout()
        {
            base.Layout();
        }

        #region "構築 - 破棄"
        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "NewsButton_S"));
            AddNewIconIfRequired();
            InitButton();
        }

        private void InitButton()
        {
            mButton = new UIShiftDownButton(mAsset_mc, delegate(UIButton sender) {
                mSelectCallback();
            });
        }

        /// <summary>
        /// Removes the icon when there is no news update; otherwise it adds one only if none
        /// exists. The icon is anchored to the asset's top right corner.
        /// </summary>
        private void AddNewIconIfRequired()
        {
            ImmutableSummaryModel summary = UserManager.Instance.User.Summary;
            if (!summary.NewsUpdate)
            {
                RemoveNewIcon();
                return;
            }
            //
            if (mNewIcon_mc != null)
            {
                return;
            }
            mNewIcon_mc = new NewIcon(NewIconType.TAB, true);
            mAsset_mc.addChild(mNewIcon_mc);
            mNewIcon_mc.y = 3;
            mNewIcon_mc.x = mAsset_mc.width - mNewIcon_mc.width;            
        }
        private void RemoveNewIcon()
        {
            if (mNewIcon_mc != null)
            {
                mNewIcon_mc.Destroy();
                mAsset_mc.removeChild(mNewIcon_mc);
                mNewIcon_mc = null;
            }
        }
        #endregion
        
        #region "イベントハンドラ"
        /// <summary>
        /// mButton is null only after Destroy, so an event that still reaches this handler then
        /// unsubscribes it and returns.
        /// </summary>
        private void OnUpdateUserData(object sender, UserDataUpdateEventArgs args)
        {
            if (mButton == null)
            {
                UserManager.Instance.UpdateUserDataEvent -= OnUpdateUserData;
                return;
            }
            AddNewIconIfRequired();
        }
        #endregion
    }
}
