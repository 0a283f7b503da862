/*
 * Adds a "new" icon to a stamp-box thumbnail. UpdateStamp stores the stamp info, shows frame 1 for
 * obtained stamps and frame 2 otherwise, sets the tab number, and shows the icon only when the
 * stamp is both obtained and new. UpdateStampChecked hides the icon while the stamp is checked;
 * otherwise the icon follows the stored stamp's IsNew flag. That flag comes from the stored info,
 * so UpdateStamp must run first.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.text;
using System;

namespace BraleZo.ReversiD.Main.Views
{
    public class StampBoxThumbnail : StampThumbnail
    {
        private NewIcon mIsNewMark_mc;
        private IStampInfo mStampInfo;

        public StampBoxThumbnail() : base()
        {
        }

        public StampBoxThumbnail(Action<StampThumbnail> selectCallback) : base(selectCallback)
        {
        }

        public override void UpdateStampChecked(bool isChecked)
        {
            base.UpdateStampChecked(isChecked);
            // Reads mStampInfo, which is only set by UpdateStamp.
            UpdateStampIsNew(!isChecked && mStampInfo.IsNew);
        }

		public void UpdateStamp(IStampInfo stamp)
		{
            mStampInfo = stamp;
            base.UpdateStamp(stamp);
			MovieClip stampThumb_mc = mStampThumb_mc;
			stampThumb_mc.gotoAndStop((stamp.IsGet) ? 1 : 2);

            UpdateTabNum(stamp.SetIndex);
            UpdateStampIsNew(stamp.IsGet && stamp.IsNew);
            
		}

        private void UpdateStampIsNew(bool isnew)
        {
            MovieClip parent_mc = mAsset_mc as MovieClip;
            if (isnew)
            {
                // The icon is built on first need and reused afterwards. Hiding it only detaches
                // it from the asset.
                if (mIsNewMark_mc == null)
                {
                    mIsNewMark_mc = new NewIcon(NewIconType.CARD, true);
                    mIsNewMark_mc.x = 219;
                    mIsNewMark_mc.y = -1;
                }
                parent_mc.addChild(mIsNewMark_mc);
            }
            else if (mIsNewMark_mc != null)
            {
                parent_mc.removeChild(mIsNewMark_mc);
            }
        }
    }
}
