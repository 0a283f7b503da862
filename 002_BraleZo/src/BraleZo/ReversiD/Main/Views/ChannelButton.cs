/*
 * Builds a tappable channel button from the "ChannelButton_S" clip, runs the supplied callback
 * when it is pressed, and shows a "new" badge while the user summary's ReversiChannelUpdate flag
 * is set. The constructor subscribes to UserManager's user-data update event so the badge is
 * re-checked on every update. Destroy unsubscribes before tearing down the button and the badge.
 */
using JpApp = BraleZo.ReversiD;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views 
{
	public class ChannelButton : AppDisplayObjectContainer
	{
		public ChannelButton(System.Action selectCallback) 
		{
			mSelectCallback = selectCallback;
			AddChildren();
			Main.Models.UserManager.Instance.UpdateUserDataEvent += OnUpdateUserData;
			Layout();
		}
		public override void  Destroy() 
		{	
			Main.Models.UserManager.Instance.UpdateUserDataEvent -= OnUpdateUserData;
			if(mButton != null)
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

		private void AddChildren() 
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ChannelButton_S"));
			AddNewIconIfRequired();
			InitButton();
		}
		
		private void InitButton()
		{
			mButton = new JpApp.UIControls.UIShiftDownButton(mAsset_mc, 
				(sender) => {			
				mSelectCallback();
			});					
		}
		
		private void AddNewIconIfRequired()
		{
			if (!Main.Models.UserManager.Instance.User.Summary.ReversiChannelUpdate)
			{
				//非表示
				RemoveNewIcon();
				return;
			}
			
			// Returning here keeps a second badge from stacking on top of the first when the flag
			// stays set across several updates.
			if (mNewIcon_mc != null) return;
			mNewIcon_mc = new NewIcon(NewIconType.TAB, true);
			mAsset_mc.addChild(mNewIcon_mc);
			mNewIcon_mc.y = 3;
			// This pins the badge to the top-right corner: x is the asset width minus the badge
			// width, so a 300-wide asset and a 60-wide badge give x = 240.
			mNewIcon_mc.x = mAsset_mc.width - mNewIcon_mc.width;
		}
		
		private void RemoveNewIcon()
		{
			if (mNewIcon_mc == null) return;
			mNewIcon_mc.Destroy();
			mAsset_mc.removeChild(mNewIcon_mc);
			mNewIcon_mc = null;
		}
		
		private void OnUpdateUserData(object sender, Main.Events.UserDataUpdateEventArgs args)
		{
			// mButton is null only after Destroy, so a late event unsubscribes the handler instead
			// of touching display objects that have been torn down.
			if (mButton == null) 
			{
				//安全策
				Main.Models.UserManager.Instance.UpdateUserDataEvent -= OnUpdateUserData;
				return;
			}
			AddNewIconIfRequired();
		}

        private System.Action mSelectCallback;
		private JpApp.UIControls.UIShiftDownButton mButton;
		private NewIcon mNewIcon_mc;
	}
}
