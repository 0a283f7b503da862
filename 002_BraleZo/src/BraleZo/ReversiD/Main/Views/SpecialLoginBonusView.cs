/*
 * Shows a special login bonus popup. Build adds a background, the movie-clip asset, a remote
 * banner, a title from SpecialDuration and a fixed 4 x 4 reward grid, then scales and centres the
 * asset. Show slides and fades the asset in and draws attention to the current reward. Once the
 * fade ends, a click hides the view and runs the callback. The banner material comes from
 * ImageStore immediately or through ImageStoreEvent, and Destroy unsubscribes so the store stops
 * calling into this view.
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
	public class SpecialLoginBonusView : AppDisplayObjectContainer, ILoginBonusView
	{
        private const int SPECIAL_BANNER_SIZE_W = 908; // ゲーム内表示上で指定の大きさにする
        private const int SPECIAL_BANNER_SIZE_H = 203; // 画像の解像度が合っているかに依存するため、もし違う解像度になった時点でここの指定の大きさになる
		
		/// <summary>
		/// Set only by the constructor and read during Build.
		/// </summary>
		public ImmutableSpecialLoginBonusModel LoginBonus { get; private set; }

		private BackgroundView mBg_mc;
		private UnityTTFBitmapTextField mTitle_txt;
		/// <summary>
		/// The thumbnail at index Progress, or null when Progress matches no reward.
		/// </summary>
		private LoginBonusThumbnail mActiveThumb_mc;
		private Banner mSpecialBanner_mc;

		public SpecialLoginBonusView(ImmutableSpecialLoginBonusModel loginBonus)
		{
			LoginBonus = loginBonus;
		}
		
		public void Build()
		{
			AddChildren();
			Layout();
		}

		public void Show(Action callback)
		{
			var y = mAsset_mc.y;

			const float duration = 0.4f;
			const float delay = 0f;

			// The asset starts transparent and 30 units below its centred spot; the tween returns
			// it to the y captured above.
			mAsset_mc.alpha = 0f;
			mAsset_mc.y += 30f;

			MoveTo(mAsset_mc, mAsset_mc.x, y, duration, delay, false, "easeOutExpo");
			FadeIn(mAsset_mc, 0.2f, delay, false, "linear").OnComplete(
				delegate ()
				{
					if (mActiveThumb_mc != null) mActiveThumb_mc.Attention();

					// Registered only after the fade completes, so earlier clicks are ignored; a
					// click hides the view before handing back control.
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
			// The banner removal unsubscribes from the store's event before the base teardown.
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

			var name = "SpecialLoginBonusView";
			// Must come before the banner, title and rewards, which are all added into mAsset_mc.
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
			
			// SpecialDuration is shown as given, with no formatting.
			var name = LoginBonus.SpecialDuration;
			mTitle_txt.text = name;
			
			mAsset_mc.addChild(mTitle_txt);
		}

		private void AddSpecialBanner()
		{
			// Only an existing banner stops creation, so a banner is built for whatever BannerURL
			// holds.
			if (mSpecialBanner_mc != default(Banner)) return;
			
			ImageStore.Instance.ImageStoreEvent += OnImageStore;
			var url = LoginBonus.BannerURL;
			
			mSpecialBanner_mc = new Banner(url);
			mSpecialBanner_mc.x = 50f;
			mSpecialBanner_mc.y = 50f;
			mAsset_mc.addChild(mSpecialBanner_mc);
			
			// The point (454, 101.5) is the centre of the forced 908 x 203 banner.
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
			var count = LoginBonus.Rewards.Count;

			// All sixteen cells are always placed: rewards fill the first Rewards.Count cells and
			// a Spacer clip fills the rest. Rewards beyond sixteen are not shown.
			for (var i = 0; i < 4 * 4; i++)
			{
				var col = Mathf.FloorToInt(i % 4);
				var row = Mathf.FloorToInt(i / 4);

				DisplayObjectContainer item_mc = null;

				if (i < count)
				{
					var model = LoginBonus.Rewards[i];

					var thumb_mc = new LoginBonusThumbnail(true);
					item_mc = thumb_mc;

					var active = LoginBonus.Progress == i;

					var status = LoginBonusItemStatus.UNKNOWN;
					// With Progress = 0 the first reward is ACTIVE and all others STILL; a
					// Progress past every index marks them all END and leaves no active thumbnail.
					if (LoginBonus.Progress > i)
					{
						status = LoginBonusItemStatus.END;
					}
					else if (LoginBonus.Progress == i)
					{
						status = LoginBonusItemStatus.ACTIVE;
					}
					else
					{
						status = LoginBonusItemStatus.STILL;
					}

					thumb_mc.Update(model, status);

					if (active)
					{
						mActiveThumb_mc = thumb_mc;
					}
				}
				else
				{
					// A bare container holding a Spacer clip lowered by 20 keeps empty cells the
					// same size as reward cells.
					item_mc = new DisplayObjectContainer();

					var asset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.LOGIN_BONUS, "Spacer");
					asset_mc.y = 20;
					item_mc.addChild(asset_mc);
				}

				// i = 5 gives col 1 and row 1, so x = 218 + 92 = 310 and y = 242 + 455 - 90 = 607.
				item_mc.x = col * 218 + 92;
				item_mc.y = row * 242 + 455 - 90;

				mAsset_mc.addChild(item_mc);
			}
		}
		
		private void SetSpecialBannerMaterial(Material newMaterial)
		{
			// A null material keeps the event subscription so a later ImageStore event can still
			// supply the image.
			if (mSpecialBanner_mc == null || newMaterial == null) return;
           
			mSpecialBanner_mc.SetMaterial(newMaterial);
			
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
			
			// Only events for this banner's URL are applied, since the store raises one for every
			// image.
			if (args.Url == LoginBonus.BannerURL)
			{
				SetSpecialBannerMaterial(args.Mat);
			}
		}
	}
}
