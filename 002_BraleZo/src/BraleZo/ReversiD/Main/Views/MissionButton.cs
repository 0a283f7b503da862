/*
 * A mission button built from a library clip that calls the select callback when pressed. It shows
 * a badge number and, when the mission info is flagged new, a blinking new icon. The owner must
 * call Update with mission info to refresh the new icon and re-center the badge, and Destroy to
 * release the button, badge and icon.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using System;
using pumpkin.display;
using pumpkin.geom;

namespace BraleZo.ReversiD.Main.Views
{
    public class MissionButton : AppDisplayObjectContainer
    {
        //
        private System.Action mSelectCallback = null;
        //
        private UIShiftDownButton mButton = null;
        private NewIcon mNewIcon_mc = null;
        private BadgeNumberView mBadge_mc = null;

        /// <summary>
        /// selectCallback is invoked with no null check, so it must be non-null.
        /// </summary>
        public MissionButton(System.Action selectCallback)
        {
            mSelectCallback = selectCallback;
            //
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            if (mButton != null)
            {
                mButton.Destroy();
                mButton = null;
            }

            RemoveBadge();
            RemoveNewIcon();
            base.Destroy();
        }

        /// <summary>
        /// The badge is created in the constructor, so Update is valid at any point before Destroy.
        /// The badge x is shifted by half its width after the number changes; for a width of 40 it
        /// ends up at 142.
        /// </summary>
        public void Update(ImmutableTopMissionInfoModel info)
        {
            if (info.IsNew)
            {
                AddNewIcon();
            }
            else
            {
                RemoveNewIcon();
            }
            //
            mBadge_mc.Update(info.Badge);
            //
            mBadge_mc.x = 122 + mBadge_mc.width * 0.5f;
        }

        protected override void Layout()
        {
            base.Layout();
        }

        #region "構築-破棄"
        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "MissionButton_S"));
            InitButton();
            AddBadge();
        }

        private void InitButton()
        {
            // The whole asset clip is the hit target of the button.
            mButton = new UIShiftDownButton(mAsset_mc, delegate(UIButton sender) {
                mSelectCallback();
            });
        }

        /// <summary>
        /// Does nothing if an icon already exists, so repeated Updates with IsNew true keep a
        /// single icon. The icon is placed 20 px inside the asset's right edge.
        /// </summary>
        private void AddNewIcon()
        {
            if (mNewIcon_mc != null)
            {
                return;
            }
            mNewIcon_mc = new NewIcon(NewIconType.TAB, true);
            mAsset_mc.addChild(mNewIcon_mc);
            mNewIcon_mc.y = 13;
            mNewIcon_mc.x = mAsset_mc.width - mNewIcon_mc.width - 20;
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

        private void AddBadge()
        {
            mBadge_mc = new BadgeNumberView();
            mBadge_mc.x = 122;
            mBadge_mc.y = 24;
            mAsset_mc.addChild(mBadge_mc);
        }
        private void RemoveBadge()
        {
            if (mBadge_mc == null)
            {
                return;
            }
            mBadge_mc.Destroy();
            mAsset_mc.removeChild(mBadge_mc);
            mBadge_mc = null;
        }
        #endregion
    }
}
