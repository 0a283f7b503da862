/*
 * Builds the scrolling gacha shop column: a miracle plate, a countdown plate, then one plate per
 * regular gacha, stacked top to bottom and followed by a law button. The whole column is then
 * scaled and centered. Each plate's delegates capture their gacha and forward it through
 * null-checked Select methods to the constructor's callbacks, so selection and detail presses
 * after Destroy reach nothing. Destroy removes the plates before the base teardown.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.Gacha
{
	public class GachaTopView : GachaShopTopViewBase
	{

		/// <summary>
		/// Unscaled width of the plate column. It centers the law button inside the column and,
		/// multiplied by the resized scale, centers the column on screen.
		/// </summary>
		private const float PSD_PLATES_WIDTH = 1017f;

		private ImmutableGachaListModel mGachaList;

		private Action<ImmutableGachaModel, int> mSelectGachaCallback;

		private Action<ImmutableGachaModel> mDetailGachaCallback;

		private Action<ImmutableGachaModel> mBingoBannerCallback;

		private Action mLawCallback;

		private UIShiftDownButton mLawButton;

		/// <summary>
		/// Every plate added to the scroll container, in order. Its count decides whether the next
		/// plate gets a gap, and RemoveGachaPlates destroys each entry.
		/// </summary>
		private List<AppDisplayObjectContainer> mPlates;

		public GachaTopView(ImmutableGachaListModel gachaList, Action<ImmutableGachaModel, int> selecteGachaCallback, Action<ImmutableGachaModel> detailGachaCallback, Action<ImmutableGachaModel> bingoBannerCallback, Action lawCallback) : base(gachaList.PurchaseSaleList, gachaList.VCItemList)
		{
			mGachaList = gachaList;
			mSelectGachaCallback = selecteGachaCallback;
			mDetailGachaCallback = detailGachaCallback;
			mBingoBannerCallback = bingoBannerCallback;
			mLawCallback = lawCallback;
			mStatus = gachaList.Status;
			AddChildren();
		}

		public override void Destroy()
		{
			RemoveGachaPlates();
			mDetailGachaCallback = null;
			mSelectGachaCallback = null;
			mLawCallback = null;
			if (mLawButton != null)
			{
				mLawButton.Destroy();
				mLawButton = null;
			}
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
		}

		protected override void AddScrollItems()
		{
			base.AddScrollItems();
			// The miracle and countdown plates go first because each plate is placed below the
			// container's current height. A null from any creator is skipped by AddGachaPlate.
			mPlates = new List<AppDisplayObjectContainer>();
			MiracleGachaPlateView miraclePlate = CreateMiraclePlate(mGachaList.GetMiracleGachas());
			AddGachaPlate(miraclePlate);
			CountdownGachaPlateView countdownPlate = CreateCountdownPlate(mGachaList.GetCountdownGachas());
			AddGachaPlate(countdownPlate);
			foreach (ImmutableGachaModel gachaList in this.mGachaList)
			{
				AppDisplayObjectContainer plate = CreateGachaPlate(gachaList);
				AddGachaPlate(plate);
			}
			AddLawButton();
			// Scaling comes after all children are added, then centering: x = (screen width - 1017
			// × scale) / 2, so width 1280 at scale 1 gives 131.5.
			Scale(this.mScrollItem_mc, base.mResizedScale);
			((DisplayObject)this.mScrollItem_mc).x = (this.mResizedRect.width - PSD_PLATES_WIDTH * base.mResizedScale) * 0.5f;
		}

		private AppDisplayObjectContainer CreateGachaPlate(ImmutableGachaModel gacha)
		{
			// Checks run in priority order, so a special gacha never gets a plate even if other
			// flags are set. Lilia wins over premium and premium over gold, and any other gacha
			// yields null.
			if (gacha.IsSpecialGacha)
			{
				return null;
			}
			if (gacha.IsLiliaGacha)
			{
				return CreateLiliaPlate(gacha);
			}
			if (gacha.IsPremium)
			{
				return CreatePremiumPlate(gacha);
			}
			if (gacha.IsGold)
			{
				return CreateGoldPlate(gacha);
			}
			return null;
		}

		private void AddGachaPlate(AppDisplayObjectContainer plate_mc)
		{
			if (!(plate_mc == null))
			{
				// The first plate sits at the top with no gap. Each later one goes 30 × MIN_SCALE
				// below the container's current height, so plates stack in insertion order.
				float gap = (mPlates.Count == 0) ? 0f : (30f * LayoutUtils.MIN_SCALE);
				((DisplayObject)plate_mc).y = ((DisplayObject)this.mScrollItem_mc).height + gap;
				((DisplayObjectContainer)this.mScrollItem_mc).addChild((DisplayObject)plate_mc);
				mPlates.Add(plate_mc);
			}
		}

		private LiliaGachaPlateView CreateLiliaPlate(ImmutableGachaModel gacha)
		{
			LiliaGachaPlateView liliaGachaPlateView = new LiliaGachaPlateView(gacha, delegate(int times)
			{
				SelectGacha(gacha, times);
			});
			return liliaGachaPlateView;
		}

		private PremiumGachaPlateView CreatePremiumPlate(ImmutableGachaModel gacha)
		{
			PremiumGachaPlateView premiumGachaPlateView = new PremiumGachaPlateView(gacha, delegate(int times)
			{
				SelectGacha(gacha, times);
			}, delegate
			{
				SelectDetail(gacha);
			}, delegate
			{
				SelectBingoBanner(gacha);
			});
			return premiumGachaPlateView;
		}

		private CountdownGachaPlateView CreateCountdownPlate(List<ImmutableGachaModel> gachas)
		{
			if (gachas == null || gachas.Count == 0)
			{
				return null;
			}
			// Only the first countdown gacha gets a plate.
			ImmutableGachaModel gacha = gachas[0];
			CountdownGachaPlateView countdownGachaPlateView = new CountdownGachaPlateView(gacha, delegate(int times)
			{
				SelectGacha(gacha, times);
			}, delegate
			{
				SelectDetail(gacha);
			}, delegate
			{
				SelectBingoBanner(gacha);
			});
			return countdownGachaPlateView;
		}

		private MiracleGachaPlateView CreateMiraclePlate(List<ImmutableGachaModel> gachas)
		{
			if (gachas == null || gachas.Count == 0)
			{
				return null;
			}
			// The plate displays the first gacha, but a button press sends an index that selects
			// gachas[selectedIndex], always with one pull; detail and bingo use the first gacha.
			// An index beyond the list's count throws.
			MiracleGachaPlateView miracleGachaPlateView = new MiracleGachaPlateView(gachas[0], delegate(int selectedIndex)
			{
				ImmutableGachaModel immutableGachaModel = gachas[selectedIndex];
				SelectGacha(immutableGachaModel, 1);
			}, delegate
			{
				SelectDetail(gachas[0]);
			}, delegate
			{
				SelectBingoBanner(gachas[0]);
			});
			return miracleGachaPlateView;
		}

		private GoldGachaPlateView CreateGoldPlate(ImmutableGachaModel gacha)
		{
			GoldGachaPlateView goldGachaPlateView = new GoldGachaPlateView(gacha, delegate(int times)
			{
				SelectGacha(gacha, times);
			});
			return goldGachaPlateView;
		}

		private void RemoveGachaPlates()
		{
			if (mPlates != null)
			{
				foreach (AppDisplayObjectContainer mPlate in mPlates)
				{
					mPlate.Destroy();
				}
				// Nulling the list makes a repeated call a no-op.
				mPlates = null;
			}
		}

		private void AddLawButton()
		{
			// The x value centers the button in the unscaled 1017-wide column, since the container
			// is scaled afterwards. The y value puts it 50 × mResizedScale below the last plate.
			MovieClip movieClip = LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "GachaTopViewLawButton");
            ((DisplayObject)movieClip).x = (PSD_PLATES_WIDTH - ((DisplayObject)movieClip).width) * 0.5f;
            ((DisplayObject)movieClip).y = ((DisplayObject)mScrollItem_mc).height + 50f * base.mResizedScale;
            ((DisplayObjectContainer)mScrollItem_mc).addChild((DisplayObject)movieClip);
			mLawButton = new UIShiftDownButton(movieClip, delegate(UIButton sender)
			{
				mLawCallback();
			});
		}

		private void SelectGacha(ImmutableGachaModel gacha, int times)
		{
			// Destroy clears this callback, hence the check.
			if (mSelectGachaCallback != null)
			{
				mSelectGachaCallback(gacha, times);
			}
		}

		private void SelectDetail(ImmutableGachaModel gacha)
		{
			if (mDetailGachaCallback != null)
			{
				mDetailGachaCallback(gacha);
			}
		}

		private void SelectBingoBanner(ImmutableGachaModel gacha)
		{
			if (mBingoBannerCallback != null)
			{
				mBingoBannerCallback(gacha);
			}
		}
	}
}
