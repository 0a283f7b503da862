/*
 * Shows a login bonus split into morning, noon and night rows. Build adds a background, the
 * movie-clip asset, an optional banner taken from the target model, a title field and up to five
 * thumbnails for each time-of-day model the DTO holds, then scales and centres the asset. Only the
 * row whose type matches TargetLoginBonusModel can supply the thumbnail that Show highlights. Show
 * animates the asset in, and after the fade a click hides the view and calls back. Banner images
 * come from ImageStore directly or via ImageStoreEvent, and that subscription ends once a material
 * is applied or on Destroy.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using pumpkin.tweener;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
	public class TimelyLoginBonusView : AppDisplayObjectContainer, ILoginBonusView
	{
		private const int SPECIAL_BANNER_SIZE_W = 908; // ゲーム内表示上で指定の大きさにする
		private const int SPECIAL_BANNER_SIZE_H = 203; // 画像の解像度が合っているかに依存するため、もし違う解像度になった時点でここの指定の大きさになる
		
		/// <summary>
		/// Holds the morning, noon and night models plus TargetLoginBonusModel, whose type picks
		/// the highlighted row and whose BannerURL feeds the banner.
		/// </summary>
		private readonly TimelyLoginBonusDTO mLoginBonusModelDTO;

		private BackgroundView mBg_mc;
		private UnityTTFBitmapTextField mTitle_txt;
		private LoginBonusThumbnail mActiveThumb_mc;
		private Banner mSpecialBanner_mc;

		public TimelyLoginBonusView(TimelyLoginBonusDTO loginBonusDTO)
		{
			mLoginBonusModelDTO = loginBonusDTO;
		}

		public void Build()
		{
			AddChildren();
			Layout();
		}

		public void Show(Action callback)
		{
			// The centred y from Layout is the slide's end point, so Build must have run first.
			var y = mAsset_mc.y;

			const float duration = 0.4f;
			const float delay = 0f;

			mAsset_mc.alpha = 0f;
			mAsset_mc.y += 30f;

			MoveTo(mAsset_mc, mAsset_mc.x, y, duration, delay, false, "easeOutExpo");
			FadeIn(mAsset_mc, 0.2f, delay, false, "linear").OnComplete(
				delegate ()
				{
					if (mActiveThumb_mc != null) mActiveThumb_mc.Attention();

					// Attached only when the fade finishes; the click hides the view and then
					// invokes the callback.
					addEventListener(
						MouseEvent.CLICK,
						(e) =>
						{
							visible = false;
							callback();
						}
					);
				}
			).OnStart(
				() =>
				{
					AudioManager.PlayAudioEvent("sfx_sys001");
				}
			);
		}

		public override void Destroy()
		{
			// Unsubscribing here stops the store's event from holding and calling this view after
			// it is destroyed.
			RemoveBg();
			RemoveSpecialBanner();
			
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();

			LayoutUtils.ScaleToStageScale(mAsset_mc);

			mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;
			mAsset_mc.y = (LayoutUtils.STAGE_H - mAsset_mc.height) * 0.5f;
		}

		private void AddChildren()
		{
			AddBg();

			var name = "TimelyLoginBonusView";
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.LOGIN_BONUS, name));

			AddSpecialBanner();
			AddTitle();
			AddRewards();
		}
		
		private void AddBg()
		{
			mBg_mc = new BackgroundView();
			addChild(mBg_mc);
		}

		private void RemoveBg()
		{
			if (mBg_mc != null)
			{
				mBg_mc.Destroy();
				mBg_mc = null;	
			}
		}

		private void AddTitle()
		{
			var color = ReversidText.COLOR_SKYBLUE;
			var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, color, 40, TextFieldAlign.CENTER);
			
			mTitle_txt = ReversidText.CreateField(format);
			mTitle_txt.width = 830;
			mTitle_txt.x = 90;
			mTitle_txt.y = 300;
		
			mAsset_mc.addChild(mTitle_txt);
		}

		private void AddSpecialBanner()
		{
			// No banner and no subscription are created when the target model has no BannerURL.
			if (mSpecialBanner_mc != default(Banner) || mLoginBonusModelDTO.TargetLoginBonusModel.BannerURL == null)
			{
				return;
			}
			
			ImageStore.Instance.ImageStoreEvent += OnImageStore;
			var url = mLoginBonusModelDTO.TargetLoginBonusModel.BannerURL;
			
			mSpecialBanner_mc = new Banner(url);
			mSpecialBanner_mc.x = 59;
			mSpecialBanner_mc.y = 77;
			mAsset_mc.addChild(mSpecialBanner_mc);
			
			// (454, 101.5) is the centre of the forced 908 x 203 banner.
			mSpecialBanner_mc.ShowIndicator(454, 101.5f);

			SetSpecialBannerMaterial(ImageStore.Instance.GetImage(url));
		}
		
		private void RemoveSpecialBanner()
		{
			ImageStore.Instance.ImageStoreEvent -= OnImageStore;

			if (mSpecialBanner_mc != default(Banner))
			{
				mSpecialBanner_mc.Destroy();
				mAsset_mc.removeChild(mSpecialBanner_mc);
				mSpecialBanner_mc = null;
			}
		}

		private void AddRewards()
		{
			// Rows are built in a fixed morning, noon, night order; a null model is skipped by the
			// overload, leaving that row empty.
			AddRewards(mLoginBonusModelDTO.MorningLoginBonusModel);
			AddRewards(mLoginBonusModelDTO.NoonLoginBonusModel);
			AddRewards(mLoginBonusModelDTO.NightLoginBonusModel);
		}
		
		private void AddRewards(ImmutableTimelyLoginBonusModel model)
		{
			if (model == null) return;

			var count = model.Rewards.Count;
			// Rows are matched by LoginBonusType, so only the target type's row can set
			// mActiveThumb_mc.
			var isTargetModel = model.LoginBonusType == mLoginBonusModelDTO.TargetLoginBonusModel.LoginBonusType;
			
			// Slots 0-3 are small and slot 4 is a larger last slot at the right; indices at or
			// past Rewards.Count are skipped.
			for (var i = 0; i < 5; i++) {

				var col = Mathf.FloorToInt(i % 5);
				
				LoginBonusThumbnail item_mc = null;
				var status = LoginBonusItemStatus.UNKNOWN;
				
				if (i < count) {
					var reward = model.Rewards[i];

					var thumb_mc = new LoginBonusThumbnail(false);
					item_mc = thumb_mc;
					
					var active = model.Progress == i;
					
					if (model.Progress > i)
					{
						status = LoginBonusItemStatus.END;
					}
					else if (model.Progress == i)
					{
						// When DistReward is set, the slot at Progress is drawn as END instead of
						// ACTIVE.
						status = model.DistReward != null ? LoginBonusItemStatus.END : LoginBonusItemStatus.ACTIVE;
					}
					else
					{
						status = LoginBonusItemStatus.STILL;
					}

					thumb_mc.Update(reward, status);
					
					if (active)
					{
						// アクティブなモデルしかゲーム画面では表示をしない
						// 表示しないのでnullが入っています
						if (isTargetModel) mActiveThumb_mc = thumb_mc;
					}
				}

				if (item_mc == null) continue;

				// Row base y by type: MORNING 374 + 65 = 439, NOON 672 + 95 = 767, any other type
				// 970 + 125 = 1095; small slots then drop another 42.
				item_mc.y = model.LoginBonusType == LoginBonusModelType.MORNING ? 374 + 65 : model.LoginBonusType == LoginBonusModelType.NOON ? 672 + 95 : 970 + 125;

				if (i != 4) {
					item_mc.scaleY = item_mc.scaleX = 0.84f;
					item_mc.Day_mc.scaleY = item_mc.Day_mc.scaleX = 1.18f;
					// Noon row, i = 2: x = 2 * 168 + 84 = 420 and y = 767 + 42 = 809.
					item_mc.x = col * 168 + 84;
					item_mc.y += 42;

					// An ACTIVE thumbnail gets its own day-label offset, separate from every other
					// status.
					if (status == LoginBonusItemStatus.ACTIVE) {
						item_mc.Day_mc.x = -15;
						item_mc.Day_mc.y = 170;
					}
					else {
						item_mc.Day_mc.x = -1;
						item_mc.Day_mc.y = 179;
					}
				}
				else {
					item_mc.scaleY = item_mc.scaleX = 1.10f;
					item_mc.Day_mc.scaleY = item_mc.Day_mc.scaleX = 1.15f;
					// The large slot sits at x 753 on the row's base y without the extra 42, and
					// uses its own day-label offsets.
					item_mc.x = 725 + 28;

					if (status == LoginBonusItemStatus.ACTIVE) {
						item_mc.Day_mc.x = -20;
						item_mc.Day_mc.y = 155;
					}
					else {
						item_mc.Day_mc.x = 2;
						item_mc.Day_mc.y = 162;
					}
				}

				mAsset_mc.addChild(item_mc);
			}
		}

		/// <summary>
		/// Compares progress to index: progress 3 gives END at index 1, ACTIVE at index 3 and STILL
		/// at index 5.
		/// </summary>
		private LoginBonusItemStatus GetStatus(int progress, int index)
		{
			LoginBonusItemStatus status = LoginBonusItemStatus.UNKNOWN;
			if (progress > index) {
				status = LoginBonusItemStatus.END;
			}
			else if (progress == index) {
				status = LoginBonusItemStatus.ACTIVE;
			}
			else {
				status = LoginBonusItemStatus.STILL;
			}

			return status;
		}
		
		private void SetSpecialBannerMaterial(Material newMaterial)
		{
			// A null material leaves the subscription active so OnImageStore can deliver the image
			// later.
			if (mSpecialBanner_mc == null || newMaterial == null) return;
           
			mSpecialBanner_mc.SetMaterial(newMaterial);
			
			// The banner is forced to this size whatever the texture's own resolution is.
			mSpecialBanner_mc.width = SPECIAL_BANNER_SIZE_W;
			mSpecialBanner_mc.height = SPECIAL_BANNER_SIZE_H;
			
			if(newMaterial != null) ImageStore.Instance.ImageStoreEvent -= OnImageStore;
		}
		
		private void OnImageStore(object sender, ImageStoreEventArgs args)
		{
			if (mSpecialBanner_mc == null)
			{
				return;
			}
			
			// Accepts only events for the target model's banner URL, since the store raises events
			// for every image.
			if (args.Url == mLoginBonusModelDTO.TargetLoginBonusModel.BannerURL)
			{
				SetSpecialBannerMaterial(args.Mat);
			}
		}
	}
}
