/*
 * Shows the status panel for material selection and wires its complete and clear buttons to the
 * constructor's callbacks. Update sets the board's base frame from the target card's tribe and
 * passes every value on to the status body. ActualHeight measures the panel with the body's
 * thumbnail hidden.
 */
using pumpkin.display;
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
	public class PowerUpMaterialsStatusView : AppDisplayObjectContainer
	{
		UIShiftDownButton mCompleteButton;
		UIShiftDownButton mClearButton;
		MovieClip mBoard_mc;
		PowerUpStatusMaterialCellBody mStatusBody_mc;

		Action mCompleteCallback;
		Action mClearCallback;
		Action mPowerUpCardSelectCallback;

		// 生成.
        public PowerUpMaterialsStatusView(Action completeCallback, Action clearCallback, Action powerUpCardSelectCallback)
        {
			mCompleteCallback = completeCallback;
			mClearCallback = clearCallback;
			mPowerUpCardSelectCallback = powerUpCardSelectCallback;
			// The callbacks must be stored first, because AddChildren passes
			// mPowerUpCardSelectCallback to the status body; if they were stored later, the body
			// would get null.
			AddChildren();
        }

		// 破棄.
		public override void Destroy()
		{
			mCompleteButton.Destroy();
			mClearButton.Destroy();
			mPowerUpCardSelectCallback = null;
			mStatusBody_mc.Destroy();
			base.Destroy();
		}

		//-------------------------------
		// 外部 API.
		//-------------------------------
		public float ActualHeight 
		{
			// The thumbnail is hidden while measuring so that it is left out of the height, then
			// shown again.
			get {
				mStatusBody_mc.SetVisibleThumb(false);
				var height = this.height;
				mStatusBody_mc.SetVisibleThumb(true);
                return height;
			}
        }

		public void ReloadPowerUpCard()
		{
			mStatusBody_mc.ReloadThumb();
        }

        public void Update(ImmutableCardModel powerUpTargetCard, long needGold, long obtainEXP, float expProgressAfter, int levelAfter,
                           long nextLevelEXPAfter, double skillLevelUpRate, double comboSkillLevelUpRate, int hpPlus, int atkPlus)
		{
			SetBase(powerUpTargetCard.Tribe);
            mStatusBody_mc.Update(powerUpTargetCard, needGold, obtainEXP, expProgressAfter, levelAfter, nextLevelEXPAfter, skillLevelUpRate, comboSkillLevelUpRate, hpPlus, atkPlus);
		}

		//-------------------------------
		// 表示構成.
		//-------------------------------
		void AddChildren()
		{
			// 素材トップ.
			var asset = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_POWERUP, "PowerUpMaterialsViewStatus");
			// stopAll halts the asset's timelines; SetBase picks the frame to show later.
			asset.stopAll();
			AddAsset(asset);

			mBoard_mc = AsMovieClip(mAsset_mc, "board_mc");
			mStatusBody_mc = new PowerUpStatusMaterialCellBody(mBoard_mc, mPowerUpCardSelectCallback);
			// Inserting at index 0 places the body beneath the asset's other children, such as the
			// buttons.
			mAsset_mc.addChildAt(mStatusBody_mc, 0);

			AddCompleteButton();
			AddClearButton();
		}

		void SetBase(Tribe tribe)
		{
			var base_mc = AsMovieClip(mBoard_mc, "base");
			// A tribe not listed here logs an error and leaves the base frame unchanged.
			switch (tribe)
			{
				case Tribe.GOD:
					base_mc.gotoAndStop("god");
					break;
				case Tribe.DEMON:
					base_mc.gotoAndStop("evil");
					break;
				case Tribe.DRAGON:
					base_mc.gotoAndStop("dragon");
					break;
				default:
					Debug.LogError("Invalid tribe.");
					break;
			}
		}

		void AddCompleteButton()
		{
			var complete_btn = AsMovieClip(mAsset_mc, "complete_btn");

			mCompleteButton = new UIShiftDownButton(complete_btn, (sender) =>
			{
				mCompleteCallback();
			});
		}

		void AddClearButton()
		{
			var back_btn = AsMovieClip(mAsset_mc, "clear_btn");
			mClearButton = new UIShiftDownButton(back_btn, (sender) =>
			{
               mClearCallback();
			});
		}
	}
}
