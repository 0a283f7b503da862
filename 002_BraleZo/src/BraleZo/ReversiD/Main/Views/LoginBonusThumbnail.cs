/*
 * Shows one login-bonus day as a reward thumbnail with a day-number clip layered above it, styled
 * by the day's status. Update tears down any earlier reward and day clips, builds a fresh
 * RewardThumbnail, then picks the day clip from the active/normal status and the special flag. On
 * an active day the day clip blinks every frame and the reward starts fully transparent until
 * Attention is called. On an ended day the reward is tinted gray.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Views
{
	public class LoginBonusThumbnail : Thumbnail
	{
		public MovieClip Day_mc
		{
			get;
			private set;
		}

		private bool mIsSpecial;
		private RewardThumbnail mThumb_mc;

		public LoginBonusThumbnail(bool isSpecial)
		{
			mIsSpecial = isSpecial;
			AddChildren();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Needs Update to have run first, because mThumb_mc is only created there.
		/// </summary>
		public void Attention()
		{
			var duration = 0.3f;
			
			FadeIn(mThumb_mc, 0.1f, duration - 0.1f);
			MoveTo(mThumb_mc, mThumb_mc.x, -20, 0.40f, duration, false, "easeOutElastic");
		}

		public void Update(ImmutableRewardModel reward, LoginBonusItemStatus status)
		{
			if (mThumb_mc != null) {
				mThumb_mc.Destroy();
				mAsset_mc.removeChild(mThumb_mc);
				mThumb_mc = null;
			}
			if (Day_mc != null) {
				mAsset_mc.removeChild(Day_mc);
				Day_mc = null;
			}
			
			mThumb_mc = new RewardThumbnail(true, false, false);
			mThumb_mc.Update(reward);
			mAsset_mc.addChild(mThumb_mc);

			var isActive = (status == LoginBonusItemStatus.ACTIVE);
			// Example: a special, active day loads "SpecialLoginBonusViewActiveDays", and a plain
			// ended day loads "LoginBonusViewNormalDays".
			var linkageParam = (!isActive) ? "LoginBonusViewNormalDays" : "LoginBonusViewActiveDays";
			if (mIsSpecial) {
				linkageParam = "Special" + linkageParam;
			}
			Day_mc = LinkageSWF.CreateMovieClip(LinkageSWF.LOGIN_BONUS, linkageParam);
			Day_mc.gotoAndStop(reward.Index + 1);	// 表示用に +1 する
			mAsset_mc.addChild(Day_mc);	// Thumbnailより上に置く
			
			Day_mc.y = (float)((!isActive) ? 180 : 170);	// 目盛の部分を覆いたい
			Day_mc.x = (float)((!isActive) ? 17 : 0);

			mThumb_mc.y = 0;
			if (isActive) {
				// 本日の目盛は点滅サせる
				float rad = 0;
				addEventListener(pumpkin.events.CEvent.ENTER_FRAME, delegate(pumpkin.events.CEvent e) {
					// rad grows by 0.1 each frame, so |cos(rad)| runs bright to dark to bright
					// about every 31 frames (π / 0.1).
					Day_mc.alpha = Mathf.Abs(Mathf.Cos(rad));
					rad += 0.1f;
				});
				mThumb_mc.alpha = 0;
			} else if (status == LoginBonusItemStatus.END) {
				// Gray of 76/255 on each channel marks a day that is already over.
				mThumb_mc.colorTransform = new Color(76f / 255, 76f / 255, 76f / 255);
			}
		}
		
		protected virtual void AddChildren()
		{
			AddAsset();		// 後から入る
		}
	}
}
