/*
 * Builds and animates a daily login bonus popup. It layers a dimmed background, a movie clip from
 * the login bonus SWF, an optional remote banner, text about the login streak, five daily reward
 * slots and the streak reward thumbnail. Build must run before Show, because Show animates the
 * asset that AddChildren attaches and Layout centers. The banner image is applied either right
 * away from ImageStore or later through ImageStoreEvent, and the handler is detached once a
 * material is set or when Destroy runs.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.tweener;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views {
	public class DailyLoginBonusView : BraleZo.ReversiD.Views.AppDisplayObjectContainer, ILoginBonusView {

		/// <summary>
		/// The banner is forced to this size whenever a material arrives, whatever the image's own
		/// size.
		/// </summary>
		private const int SPECIAL_BANNER_SIZE_W   = 908;
		private const int SPECIAL_BANNER_SIZE_H   = 203;

		private ImmutableDailyLoginBonusModel mLoginBonus;
		private ImmutableContinuouslyLoginBonusModel mContinuousLoginBonus;
		private BackgroundView mBg_mc;
		/// <summary>
		/// Set to the slot whose index equals Progress; stays null if Progress is not below the
		/// reward count, and Show then skips Attention.
		/// </summary>
		private LoginBonusThumbnail mActiveThumb_mc;
		private Banner mSpecialBanner_mc;

		public DailyLoginBonusView( ImmutableDailyLoginBonusModel loginBonus, ImmutableContinuouslyLoginBonusModel continuousLoginModel )
		{
			mLoginBonus = loginBonus;
			mContinuousLoginBonus = continuousLoginModel;
		}

		/// <summary>
		/// Children must exist first, since Layout scales and centers the asset by its measured
		/// width and height.
		/// </summary>
		public void Build()
		{
			AddChildren();
			Layout();
		}

		public void Show( Action callback )
		{
			// The final y is kept, the asset is pushed 30 down and tweened back over 0.4s while
			// fading in over 0.2s, both with zero delay.
			float y = mAsset_mc.y;
			float time = 0f;
			mAsset_mc.alpha = 0f;
			mAsset_mc.y += 30f;
			MoveTo(mAsset_mc, mAsset_mc.x, y, 0.4f, time, false, "easeOutExpo");
			FadeIn(mAsset_mc, 0.2f, time, false, "linear").OnComplete(delegate
			{
				if (mActiveThumb_mc != null)
				{
					mActiveThumb_mc.Attention();
				}
				// Registered only after the fade completes, so clicks during the entrance
				// animation are not handled; a click hides the view and then calls the caller's
				// callback.
				base.addEventListener(MouseEvent.CLICK, delegate(CEvent e)
				{
					visible = false;
					callback();
				});
			}).OnStart(delegate
			{
				AudioManager.PlayAudioEvent("sfx_sys001");
			});
		}

		/// <summary>
		/// RemoveSpecialBanner also unsubscribes from ImageStore, so it runs before the base
		/// teardown.
		/// </summary>
		public override void Destroy()
		{
			RemoveBg();
			RemoveSpecialBanner();
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
			// Centering uses the scaled size: with a stage 1136 wide and a scaled asset 1000 wide,
			// x becomes (1136 - 1000) * 0.5 = 68.
			LayoutUtils.ScaleToStageScale(mAsset_mc);
			mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;
			mAsset_mc.y = (LayoutUtils.STAGE_H - mAsset_mc.height) * 0.5f;
		}

		private void AddChildren()
		{
			AddBg();
			// The clip's linkage name is the class name, "DailyLoginBonusView".
			string name = typeof( DailyLoginBonusView ).Name;
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.LOGIN_BONUS, name));
			AddSpecialBanner();
			// A finished streak shows the achievement text; otherwise the current count and the
			// days remaining are shown.
			if (mContinuousLoginBonus.IsAchievement)
			{
				AddAchivementLabel();
			}
			else
			{
				AddContinuousLabel();
			}
			AddRewards();
			AddContinuousReward();
		}

		private void AddBg()
		{
			mBg_mc = new BackgroundView(0.6f, true);
			base.addChild(mBg_mc);
		}

		private void RemoveBg()
		{
			if (mBg_mc != null)
			{
				mBg_mc.Destroy();
				mBg_mc = null;
			}
		}

		private void AddAchivementLabel()
		{
			// Shifts the right-aligned day count 10 px per GetDigit unit; if GetDigit gives 2, x
			// is 27, the text ends at 527 and the "achieved" label starts at 530.
			int countOffsetX = MathUtils.GetDigit(mContinuousLoginBonus.ContinuousLoginCount) * 10;
			TextFormat daysFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_PINK, 42, TextFieldAlign.RIGHT);
			UnityTTFBitmapTextField daysField = ReversidText.CreateField(daysFormat);
			daysField.width = 500f;
			daysField.x = countOffsetX + 7;
			daysField.y = 880f;
			daysField.text = string.Format("{0}日", mContinuousLoginBonus.ContinuousLoginCount);
			TextFormat achievedFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, 42);
			UnityTTFBitmapTextField achievedField = ReversidText.CreateField(achievedFormat);
			achievedField.width = 500f;
			achievedField.x = countOffsetX + 510;
			achievedField.y = 880f;
			achievedField.text = "連続ログイン達成！";
			TextFormat restartFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, 34, TextFieldAlign.CENTER);
			UnityTTFBitmapTextField restartField = ReversidText.CreateField(restartFormat);
			restartField.width = 100f;
			restartField.x = 610f;
			restartField.y = 950f;
			restartField.text = "明日からまたはじまるよ！";
			mAsset_mc.addChild(daysField);
			mAsset_mc.addChild(achievedField);
			mAsset_mc.addChild(restartField);
		}

		private void AddContinuousLabel()
		{
			// The count and "日" fields are both right-aligned and 500 wide, so the unit ends 35 px
			// past the number and the streak label starts 3 px after the unit.
			int countOffsetX = 20 + MathUtils.GetDigit(mContinuousLoginBonus.ContinuousLoginCount) * 10;
			int countLineY = 874;
			TextFormat countFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_PINK, 40, TextFieldAlign.RIGHT);
			UnityTTFBitmapTextField countField = ReversidText.CreateField(countFormat);
			countField.width = 500f;
			countField.x = countOffsetX + 5;
			countField.y = countLineY - 5;
			countField.text = string.Format("{0}", mContinuousLoginBonus.ContinuousLoginCount);
			TextFormat dayUnitFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_PINK, 34, TextFieldAlign.RIGHT);
			UnityTTFBitmapTextField dayUnitField = ReversidText.CreateField(dayUnitFormat);
			dayUnitField.width = 500f;
			dayUnitField.x = countField.x + 35f;
			dayUnitField.y = countLineY;
			dayUnitField.text = "日";
			TextFormat streakFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, 34);
			UnityTTFBitmapTextField streakField = ReversidText.CreateField(streakFormat);
			streakField.width = 500f;
			streakField.x = dayUnitField.x + 503f;
			streakField.y = countLineY;
			streakField.text = "連続ログイン中！";
			mAsset_mc.addChild(countField);
			mAsset_mc.addChild(dayUnitField);
			mAsset_mc.addChild(streakField);
			// Zero when GetDigit of Remain is 1; each extra unit moves the whole remaining-days
			// row 10 px left. With 2: label 430, number 527, unit 527 + 34 + 26 = 587, trailing
			// text 625.
			int remainOffsetX = 0 - (MathUtils.GetDigit(mContinuousLoginBonus.Remain) - 1) * 10;
			int remainLineY = 925;
			TextFormat remainLabelFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, 34);
			UnityTTFBitmapTextField remainLabelField = ReversidText.CreateField(remainLabelFormat);
			remainLabelField.width = 500f;
			remainLabelField.x = remainOffsetX + 440;
			remainLabelField.y = remainLineY;
			remainLabelField.text = "あと、";
			TextFormat remainFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_LIGHT_GREEN, 40);
			UnityTTFBitmapTextField remainField = ReversidText.CreateField(remainFormat);
			remainField.width = 490f;
			remainField.x = remainLabelField.x + 97f;
			remainField.y = remainLineY - 4;
			remainField.text = string.Format("{0}", mContinuousLoginBonus.Remain);
			TextFormat remainUnitFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_LIGHT_GREEN, 34);
			UnityTTFBitmapTextField remainUnitField = ReversidText.CreateField(remainUnitFormat);
			remainUnitField.width = 490f;
			remainUnitField.x = remainField.x + 34f + (MathUtils.GetDigit(mContinuousLoginBonus.Remain) - 1) * 26;
			remainUnitField.y = remainLineY;
			remainUnitField.text = "日";
			TextFormat remainStreakFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, 34);
			UnityTTFBitmapTextField remainStreakField = ReversidText.CreateField(remainStreakFormat);
			remainStreakField.width = 500f;
			remainStreakField.x = remainUnitField.x + 38f;
			remainStreakField.y = remainLineY;
			remainStreakField.text = "連続ログインで";
			mAsset_mc.addChild(remainLabelField);
			mAsset_mc.addChild(remainField);
			mAsset_mc.addChild(remainUnitField);
			mAsset_mc.addChild(remainStreakField);
			TextFormat bonusFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, 34, TextFieldAlign.CENTER);
			UnityTTFBitmapTextField bonusField = ReversidText.CreateField(bonusFormat);
			bonusField.width = 500f;
			bonusField.x = 400f;
			bonusField.y = 977f;
			bonusField.text = "ボーナスをGET!!";
			mAsset_mc.addChild(bonusField);
		}

		private void AddSpecialBanner()
		{
			// Skips when a banner already exists or the model has no banner URL.
			if (mSpecialBanner_mc != null || mLoginBonus.BannerURL == null)
			{
				return;
			}
			// Subscribed before requesting the image so that a later load can still reach the
			// banner.
			ImageStore.Instance.ImageStoreEvent += OnImageStore;
			string bannerURL = mLoginBonus.BannerURL;
			mSpecialBanner_mc = new Banner(bannerURL, 0.2f);
			mSpecialBanner_mc.x = 59f;
			mSpecialBanner_mc.y = 77f;
			mAsset_mc.addChild(mSpecialBanner_mc);
			// The indicator sits at the banner's center: 908 / 2 = 454 and 203 / 2 = 101.5.
			mSpecialBanner_mc.ShowIndicator(454f, 101.5f);
			// A material returned now is applied at once; a null is ignored and the event path is
			// left to supply it.
			SetSpecialBannerMaterial(ImageStore.Instance.GetImage(bannerURL));
		}

		private void RemoveSpecialBanner()
		{
			// Removing a handler that is not attached does nothing, so this is done
			// unconditionally.
			ImageStore.Instance.ImageStoreEvent -= OnImageStore;
			if (mSpecialBanner_mc != null)
			{
				mSpecialBanner_mc.Destroy();
				mAsset_mc.removeChild(mSpecialBanner_mc);
				mSpecialBanner_mc = null;
			}
		}

		/// <summary>
		/// Always walks five slots; the status of each comes from Progress. With Progress 2, slots
		/// 0 and 1 are END, 2 is ACTIVE, 3 and 4 are STILL.
		/// </summary>
		private void AddRewards()
		{
			int count = mLoginBonus.Rewards.Count;
			for (int i = 0; i < 5; i++)
			{
				// i is always below 5 here, so column equals i.
				int column = Mathf.FloorToInt(i % 5);
				LoginBonusThumbnail loginBonusThumbnail = null;
				if (i < count)
				{
					ImmutableRewardModel reward = mLoginBonus.Rewards[i];
					loginBonusThumbnail = new LoginBonusThumbnail(false);
					bool isActive = mLoginBonus.Progress == i;
					LoginBonusItemStatus status = LoginBonusItemStatus.UNKNOWN;
					if (mLoginBonus.Progress > i)
					{
						status = LoginBonusItemStatus.END;
					}
					else if (mLoginBonus.Progress == i)
					{
						status = LoginBonusItemStatus.ACTIVE;
					}
					else
					{
						status = LoginBonusItemStatus.STILL;
					}
					loginBonusThumbnail.Update(reward, status);
					if (isActive)
					{
						mActiveThumb_mc = loginBonusThumbnail;
					}
					// Slots 0 to 3 form a row at x = 85, 252, 419, 586 and y = 443 + 38 = 481,
					// shrunk to 0.84 with the day label enlarged to 1.18; the active slot moves
					// its day label up and left.
					if (i != 4)
					{
						loginBonusThumbnail.y = 443f;
						loginBonusThumbnail.scaleY = (loginBonusThumbnail.scaleX = 0.84f);
						loginBonusThumbnail.x = (float)(column * 167 + 85);
						loginBonusThumbnail.y += 38f;
						loginBonusThumbnail.Day_mc.scaleY = (loginBonusThumbnail.Day_mc.scaleX = 1.18f);
						if (status == LoginBonusItemStatus.ACTIVE)
						{
							loginBonusThumbnail.Day_mc.x = -13f;
							loginBonusThumbnail.Day_mc.y = 170f;
						}
						else
						{
							loginBonusThumbnail.Day_mc.x = -2f;
							loginBonusThumbnail.Day_mc.y = 179f;
						}
					}
					else
					{
						// The fifth slot is drawn larger on its own, with separate position and
						// scale for the active and inactive cases.
						loginBonusThumbnail.y = 440f;
						if (status == LoginBonusItemStatus.ACTIVE)
						{
							loginBonusThumbnail.x = 749f;
							loginBonusThumbnail.scaleY = (loginBonusThumbnail.scaleX = 1.09f);
							loginBonusThumbnail.Day_mc.scaleY = (loginBonusThumbnail.Day_mc.scaleX = 1f);
							loginBonusThumbnail.Day_mc.y = 163f;
						}
						else
						{
							loginBonusThumbnail.x = 753f;
							loginBonusThumbnail.scaleY = (loginBonusThumbnail.scaleX = 1.1f);
							loginBonusThumbnail.Day_mc.scaleY = (loginBonusThumbnail.Day_mc.scaleX = 1.15f);
							loginBonusThumbnail.Day_mc.x = 1f;
							loginBonusThumbnail.Day_mc.y = 161f;
						}
					}
				}
				mAsset_mc.addChild(loginBonusThumbnail);
			}
		}

		private void AddContinuousReward()
		{
			// Only the first streak reward is shown, so the list must hold at least one entry.
			ImmutableRewardModel reward = mContinuousLoginBonus.Rewards[0];
			RewardThumbnail rewardThumbnail = new RewardThumbnail(true, false, false);
			rewardThumbnail.Update(reward);
			rewardThumbnail.scaleY = (rewardThumbnail.scaleX = 1.1f);
			rewardThumbnail.x = 133f;
			rewardThumbnail.y = 823f;
			mAsset_mc.addChild(rewardThumbnail);
		}

		private void SetSpecialBannerMaterial(Material newMaterial)
		{
			// Material is compared with Unity's == operator, so a destroyed material counts as
			// null.
			if (!(mSpecialBanner_mc == null) && !(newMaterial == null))
			{
				mSpecialBanner_mc.SetMaterial(newMaterial);
				mSpecialBanner_mc.width = SPECIAL_BANNER_SIZE_W;
				mSpecialBanner_mc.height = SPECIAL_BANNER_SIZE_H;
				// Once a material has been applied the handler is detached, so later store events
				// do not reapply it.
				if (newMaterial != null)
				{
					ImageStore.Instance.ImageStoreEvent -= OnImageStore;
				}
			}
		}

		private void OnImageStore( object sender, ImageStoreEventArgs args )
		{
			// Events for other URLs, or any that arrive after the banner is removed, are ignored.
			if (!(mSpecialBanner_mc == null) && args.Url == mLoginBonus.BannerURL)
			{
				SetSpecialBannerMaterial(args.Mat);
			}
		}
	}
}
