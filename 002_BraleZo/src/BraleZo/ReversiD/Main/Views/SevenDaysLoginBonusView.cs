/*
 * Presents a seven-day login bonus popup. Build stacks a background, a movie-clip asset, an
 * optional remote banner, a receive-period footer and up to seven reward thumbnails, then scales
 * and centres the asset on the stage. Show must run after Build, because it animates the asset
 * from the position Layout gave it. Only when that animation ends does it listen for the click
 * that hides the view and returns control through its callback. The banner image comes from
 * ImageStore at once or later through ImageStoreEvent, and the subscription is dropped once a
 * material is applied or the view is destroyed.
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
	public class SevenDaysLoginBonusView : AppDisplayObjectContainer, ILoginBonusView
	{
        private const int SPECIAL_BANNER_SIZE_W = 908; // ゲーム内表示上で指定の大きさにする
        private const int SPECIAL_BANNER_SIZE_H = 203; // 画像の解像度が合っているかに依存するため、もし違う解像度になった時点でここの指定の大きさになる
        
		/// <summary>
		/// Supplies the rewards, the Progress index, the banner URL and the receive time; it is
		/// only read while building.
		/// </summary>
		private readonly ImmutableSevenDaysLoginBonusModel mLoginBonus;

		private BackgroundView mBg_mc;
		private UnityTTFBitmapTextField mTitle_txt;
		/// <summary>
		/// Thumbnail whose index equals Progress; it stays null when Progress matches no reward,
		/// and Show then skips the attention effect.
		/// </summary>
		private LoginBonusThumbnail mActiveThumb_mc;
		private Banner mSpecialBanner_mc;

		public SevenDaysLoginBonusView(ImmutableSevenDaysLoginBonusModel loginBonus)
		{
			mLoginBonus = loginBonus;
		}

		public void Build()
		{
			AddChildren();
			Layout();
		}

		public void Show(Action callback)
		{
			// Keeps the centred y from Layout so the asset can start 30 units lower and slide back
			// to exactly this spot.
			var y = mAsset_mc.y;

			const float duration = 0.4f;
			const float delay = 0f;

			mAsset_mc.alpha = 0f;
			mAsset_mc.y += 30f;

			MoveTo(mAsset_mc, mAsset_mc.x, y, duration, delay, false, "easeOutExpo");
			// The fade (0.2 s) ends before the slide (0.4 s). Its completion attaches the click
			// handler, so clicks during the fade do nothing.
			FadeIn(mAsset_mc, 0.2f, delay, false, "linear").OnComplete(
				delegate ()
				{
					if (mActiveThumb_mc != null) mActiveThumb_mc.Attention();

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
			// Removing the banner also unsubscribes from ImageStore's event, which would otherwise
			// keep calling OnImageStore on this destroyed view.
			RemoveBg();
			RemoveSpecialBanner();
			
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();

			LayoutUtils.ScaleToStageScale(mAsset_mc);

			// Centres after scaling: an asset 100 units narrower than the stage gets x = 50.
			mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;
			mAsset_mc.y = (LayoutUtils.STAGE_H - mAsset_mc.height) * 0.5f;
		}

		private void AddChildren()
		{
			// Added to the view itself before the asset so it lies beneath it; every later child
			// goes into mAsset_mc, which must exist first.
			AddBg();

			var name = "7DaysLoginBonusView";
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.LOGIN_BONUS, name));

			AddSpecialBanner();
			AddFooterLabel();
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

		private void AddFooterLabel()
		{
			var color = ReversidText.COLOR_BROWN_DARK;

			var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, color, 32, TextFieldAlign.CENTER);
			mTitle_txt = ReversidText.CreateField(format);
			
			mTitle_txt.width = 830f;
			mTitle_txt.x = 90f;
			mTitle_txt.y = 975;
			// A ReceiveTime of 0 means no deadline and shows the 'none' text; any other value is
			// read as Unix time and formatted as the closing date.
			mTitle_txt.text = mLoginBonus.ReceiveTime != 0d ? String.Format("受取期間：{0} まで", DateTimeUtils.FormatFromUnixTime(mLoginBonus.ReceiveTime)) : "受取期間：なし";
			
			mAsset_mc.addChild(mTitle_txt);
		}

		private void AddSpecialBanner()
		{
			if (mSpecialBanner_mc != default(Banner) || mLoginBonus.BannerURL == null)
			{
				return;
			}
			
			// Subscribed before GetImage so an image that is not yet available can still arrive
			// through the event.
			ImageStore.Instance.ImageStoreEvent += OnImageStore;
			var url = mLoginBonus.BannerURL;
			
			mSpecialBanner_mc = new Banner(url);
			mSpecialBanner_mc.x = 59;
			mSpecialBanner_mc.y = 77;
			mAsset_mc.addChild(mSpecialBanner_mc);
			
			// (454, 101.5) is half of the forced 908 x 203 banner size, so the indicator sits at
			// its centre.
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
			var count = mLoginBonus.Rewards.Count;

			// Indices 0-5 form two rows of three and index 6 is the larger last-day slot; slots at
			// or past Rewards.Count hit the continue below and stay empty.
			for (var i = 0; i < 7; i++)
			{
				var col = Mathf.FloorToInt(i % 3);
				var row = Mathf.FloorToInt(i / 3);

				LoginBonusThumbnail item_mc = null;
				var status = LoginBonusItemStatus.UNKNOWN;
				
				if (i < count)
				{
					var model = mLoginBonus.Rewards[i];

					var thumb_mc = new LoginBonusThumbnail(false);
					item_mc = thumb_mc;

					var active = mLoginBonus.Progress == i;
					
					
					// With Progress = 2, days 0 and 1 are END, day 2 is ACTIVE and days 3-6 are
					// STILL.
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

					thumb_mc.Update(model, status);

					if (active)
					{
						mActiveThumb_mc = thumb_mc;
					}

					item_mc.Day_mc.scaleY = item_mc.Day_mc.scaleX = 1.18f;
				}
				
				if (item_mc == null) continue;

				// Placed apart from the grid, since by row 2 and column 0 it would otherwise start
				// a third row.
				if (i == 6)
				{
					item_mc.scaleY = item_mc.scaleX = 1.12f;
					item_mc.x = 725;
					item_mc.y = 501 + 2;

					if (status == LoginBonusItemStatus.ACTIVE)
					{
						item_mc.Day_mc.x = -17f;
						item_mc.Day_mc.y = 169f;
					}
					else
					{
						item_mc.Day_mc.x = 3f;
						item_mc.Day_mc.y = 175f;
					}
				}
				else 
				{
					item_mc.scaleY = item_mc.scaleX = 0.85f;
					// Rows after the first shift right by 69: i = 4 gives col 1 and row 1, so x =
					// 187 + 107 + 69 = 363 and y = 218 + 479 = 697.
					item_mc.x = col * 187 + 107;
						
					if (status == LoginBonusItemStatus.ACTIVE) {
						item_mc.Day_mc.x = -17;
						item_mc.Day_mc.y = 168;
					}
					else {
						item_mc.Day_mc.x = 2;
						item_mc.Day_mc.y = 175;
					}

					if (row != 0)
					{
						item_mc.x += 69;
					}
					
					item_mc.y = row * 218 + 479;
				}

				mAsset_mc.addChild(item_mc);
			}
		}
		
		private void SetSpecialBannerMaterial(Material newMaterial)
		{
			// A null material leaves the subscription in place, so the banner keeps waiting for
			// OnImageStore.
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
			
			// The event fires for every image the store handles, so only the banner's own URL is
			// accepted.
			if (args.Url == mLoginBonus.BannerURL)
			{
				SetSpecialBannerMaterial(args.Mat);
			}
		}
	}
}
