/*
 * Builds the Lilia gacha plate with a single exec button that always reports one pull. When the
 * model has banner URLs, it adds a 985 × 346 slide banner at (15, 0) inside the clip's base_mc.
 * Without URLs no banner is shown and nothing is logged. Destroy releases the banner and button
 * before the base teardown.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.Gacha
{
	public class LiliaGachaPlateView : AbstractGachaPlateView
	{
		private Action mDetailCallback;

		private UIShiftDownButton mExecButton;

		private SlideBanner mBanner_mc;

		public LiliaGachaPlateView(Main.Models.ImmutableGachaModel gacha, Action<int> selectedCallback) : base(gacha, selectedCallback)
		{
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			if (mBanner_mc != null)
			{
				mBanner_mc.Destroy();
				mBanner_mc = null;
			}
			if (mExecButton != null)
			{
				mExecButton.Destroy();
				mExecButton = null;
			}
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "GachaTopViewLilia"));
			InitPlate();
			LoadBanners();
		}

		private void InitPlate()
		{
			MovieClip mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "exec_btn");
			mExecButton = new UIShiftDownButton(mc, delegate
			{
				// One pull every time, since this plate has no multi-pull button or price label.
				mSelectedCallback(1);
			});
		}

		private void LoadBanners()
		{
			if (mGacha.BannerURLs != null)
			{
				Vector2 vector = new Vector2(985f, 346f);
				MovieClip movieClip = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "base_mc");
				mBanner_mc = new SlideBanner(mGacha.BannerURLs, vector);
				((DisplayObject)mBanner_mc).x = 15f;
				((DisplayObject)mBanner_mc).y = 0f;
				mBanner_mc.Load(vector.x * 0.5f, vector.y * 0.5f);
				((DisplayObjectContainer)movieClip).addChild((DisplayObject)mBanner_mc);
			}
		}
	}
}
