/*
 * Builds a header row of buttons, with news and channel on the left. On the right it adds a
 * navigation button, shown until LiliaNavHelper reports all completed, and a mission button, shown
 * when the mission info is open. Init must run once before layout because it creates the buttons.
 * The buttons' lambdas read the select callbacks only when tapped, so assigning the callbacks
 * after the buttons exist still works. Layout scales every button by one shared factor and
 * positions the buttons from the stage width.
 */
using System;
using pumpkin.display;
using pumpkin.tweener;
using UnityEngine;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	public class BattleTopViewHeader : AppDisplayObjectContainer
	{
		private ImmutableTopMissionInfoModel mMissionInfo;

		private Action mNewsSelectCallback;
		private Action mLiliaNavSelectCallback;
		private Action mChannelSelectCallback;
		private Action mMissionSelectCallback;
		
		private UIShiftDownButton mLiliaNavButton;

		private MovieClip mLiliaNav_btn;
		private NewsButton mNews_btn;
		private ChannelButton mChannel_btn;
		private MissionButton mMission_btn;

		private float mResizedScale;
		
		public BattleTopViewHeader()
		{
			mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
			AddAsset(null);
		}
		
		public override void Destroy()
		{
			base.Destroy();
			mNewsSelectCallback = null;
			mLiliaNavSelectCallback = null;
			mChannelSelectCallback = null;
			mMissionSelectCallback = null;

			RemoveLiliaNavButton();
			RemoveNewsButton();
			RemoveChannleButton();
			RemoveMissionButton();
		}

		public void Init(ImmutableTopMissionInfoModel missionInfo, Action liliaNavSelectCalblack, Action newsSelectCallback, Action channelSelectCalblack, Action missionSelectCalblack)
		{
			mMissionInfo = missionInfo;
			AddChildren();
			Layout();
			mLiliaNavSelectCallback = liliaNavSelectCalblack;
			mNewsSelectCallback = newsSelectCallback;
			mChannelSelectCallback = channelSelectCalblack;
			mMissionSelectCallback = missionSelectCalblack;
		}

		/// <summary>
		/// Only refreshes a mission button that already exists; a mission that becomes open after
		/// Init gets no button here.
		/// </summary>
		public void Update(ImmutableTopMissionInfoModel missionInfo)
		{
			mMissionInfo = missionInfo;

			if (mMission_btn != null) mMission_btn.Update(missionInfo);
		}
		
		/// <summary>
		/// Assumes Init has run, because the news and channel buttons are used below without null
		/// checks.
		/// </summary>
		protected override void Layout()
		{
			base.Layout();
			y = LayoutUtils.PROFILE_HEADER_H;

			// Offsets scale with the buttons. At a factor of 0.8 the right edge gap is 8, news
			// sits at x 6.4 and y 14.4, and the mission button at y 11.2.
			float edgeOffsetX = 10f * mResizedScale;
			float buttonOffsetX = 8f * mResizedScale;
			float buttonOffsetY = 14* mResizedScale;

			if (mLiliaNav_btn != null) {
				Scale (mLiliaNav_btn, mResizedScale);
				mLiliaNav_btn.x = LayoutUtils.STAGE_W - mLiliaNav_btn.width - edgeOffsetX;
				float lilianavOffsetY = 6.0f * mResizedScale;
				mLiliaNavButton.Update (lilianavOffsetY);
			}

			if(mMission_btn != null) {
				Scale(mMission_btn, mResizedScale);
				mMission_btn.x = LayoutUtils.STAGE_W - mMission_btn.width - edgeOffsetX;
				mMission_btn.y = buttonOffsetY;
				// The mission and navigation buttons take the same right-hand slot, so the mission
				// button hides the navigation button when both exist.
				if (mLiliaNav_btn != null) {
					mLiliaNav_btn.visible = false;
				}
			}

			buttonOffsetY = 18f * mResizedScale;

			Scale(mNews_btn, mResizedScale);
			mNews_btn.x = buttonOffsetX;
			mNews_btn.y = buttonOffsetY;

			Scale(mChannel_btn, mResizedScale);
			// Channel starts 10 scaled units before the news button's right edge, so the two
			// overlap slightly.
			mChannel_btn.x = (mNews_btn.width + mNews_btn.x) - (10f * mResizedScale);
			mChannel_btn.y = mNews_btn.y;

		}
		
		private void AddChildren()
		{
			AddNewsButton();
			AddChannelButton();
			AddLiliaNavIfRequired();
			AddMissionIfRequired();
		}

		private void AddNewsButton()
		{
			mNews_btn = new NewsButton(() => {
				if(mNewsSelectCallback != null) mNewsSelectCallback.Invoke();
			});

			mAsset_mc.addChild(mNews_btn);
		}

		private void RemoveNewsButton()
		{
			if(mNews_btn != null) {
				mNews_btn.Destroy();
				mNews_btn = null;
			}
		}

		private void AddChannelButton()
		{
			mChannel_btn = new ChannelButton(() => {
				if(mChannelSelectCallback != null) mChannelSelectCallback.Invoke();
			});

			mAsset_mc.addChild(mChannel_btn);
		}

		private void RemoveChannleButton()
		{
			if(mChannel_btn != null) {
				mChannel_btn.Destroy();
				mChannel_btn = null;
			}
		}
		
		private void AddLiliaNavIfRequired()
		{
			if (LiliaNavHelper.IsAllCompleted) return;
			
			mLiliaNav_btn = IconFactory.LiliaNavButton();
			mLiliaNavButton = new UIShiftDownButton(mLiliaNav_btn, sender => {
				if(mLiliaNavSelectCallback != null) mLiliaNavSelectCallback.Invoke();
			});
			
			mAsset_mc.addChild(mLiliaNav_btn);
		}
		
		private void RemoveLiliaNavButton()
		{
			if (mLiliaNavButton != null)
			{
				mLiliaNavButton.Destroy();
				mLiliaNavButton = null;
			}
		}
		
		private void AddMissionIfRequired()
		{
			// Reads mMissionInfo, so Init must store the model before calling AddChildren.
			if (!mMissionInfo.IsOpen) return;
			
			mMission_btn = new MissionButton(() => {
				if(mMissionSelectCallback != null) mMissionSelectCallback.Invoke();
			});
			
			mAsset_mc.addChild(mMission_btn);
			mMission_btn.Update(mMissionInfo);
		}

		private void RemoveMissionButton()
		{
			if(mMission_btn != null) {
				mMission_btn.Destroy();
				mMission_btn = null;
			}
		}

	}
}
