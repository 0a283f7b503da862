/*
 * Card-box screen for choosing power-up materials. It places a PowerUpStatusViewMaterials board
 * along the bottom, just above the tab bar, and shrinks the card table to the space left over. It
 * shows one error message at a time, chosen from the counts and flags the caller passes to
 * UpdateStatus. Complete, clear and thumbnail taps go straight back to the caller's actions.
 */
using UnityEngine;
using System;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class PowerUpMaterialsView : CardBoxView
	{
		private PowerUpStatusViewMaterials mStatus_mc;
		private int mMaxMaterials;
		private Models.ImmutableCardModel mCard;
		private Action mCompleteCallback;
		private Action mClearCallback;

		public PowerUpMaterialsView (int maxMaterials, int filteredDeckCount, Models.ImmutableCardModel powerUpCard, 
			Action completeCallback, Action clearCallback, Action selectPowerUpCardCallback)
			: base(Utils.LayoutUtils.TAB_BAR_H, filteredDeckCount)
		{
			mMaxMaterials = maxMaterials;
			mCard = powerUpCard;
			mCompleteCallback = completeCallback;
			mClearCallback = clearCallback;

			// mStatus_mc is used here but not created in this constructor, so AddStatus must
			// already have run through AddChildren. InitCardStatusBoard must come before
			// UpdateStatus, because it builds the board widgets that Update writes to.
			mStatus_mc.InitCardStatusBoard (mCard, () => selectPowerUpCardCallback());
		}

		public override void Destroy()
		{
			mStatus_mc.Destroy();

			base.Destroy();
		}
		
		public void UpdateStatus(int materialCount, bool isShortGold, long needGold, long obtainEXP, float expProgressAfter, int nextLevelAfter, long nextLevelExpAfter, 
			double skillLevelUpRate, double comboSkillLevelUpRate)
		{
			mStatus_mc.Update(needGold, obtainEXP, expProgressAfter, nextLevelAfter, nextLevelExpAfter, skillLevelUpRate, comboSkillLevelUpRate);

			// The checks run in priority order. With materialCount 5 and mMaxMaterials 5, the
			// max-selected message shows even when gold is short. The message is removed only when
			// neither check holds.
			if(materialCount >= mMaxMaterials) {
				AddErrorMessage("ErrorsMaxSelected_8");
			} else if(isShortGold){
				AddErrorMessage("ErrorsShortGold");
			} else {
				RemoveErrorMessage();
			}
		}
		
		public void ReloadPowerUpCard ()
		{
			mStatus_mc.ReloadPowerUpCard ();
		}

		protected override void AddChildren()
		{
			AddStatus();
			base.AddChildren ();
			// Moves the background asset to index 0 so that the status board and the table draw
			// over it.
			base.addChildAt(mAsset_mc, 0);
		}

		protected override Rect TableRect
		{
			get {
				float topMargin = 0;
				// topMargin is 0, so h is simply the board's height without its thumbnail. The tab
				// bar height is added so the table stops above both.
				float h = mStatus_mc.ActualHeight - topMargin * mStatus_mc.scaleX;
				Rect rect = Utils.LayoutUtils.CalculateContentRect(this.TableY, h + Utils.LayoutUtils.TAB_BAR_H);
				return rect;
			}
		}
		
		protected override CardBoxTableView CreateTableView(float clipW, float clipH, int maxCol = 4, bool enabledFlag = true)
		{
			return base.CreateTableView(clipW, clipH, maxCol, enabledFlag);
		}

		private void AddStatus()
		{
			// The lambdas read the callback fields when a button fires, not now. They therefore
			// see the values the constructor assigns, even though AddStatus can run before that.
			mStatus_mc = new PowerUpStatusViewMaterials(() => mCompleteCallback(), () => mClearCallback());
			base.addChild( mStatus_mc );
			Scale(mStatus_mc, Utils.LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR);
			
			// position
			mStatus_mc.x = (Utils.LayoutUtils.STAGE_W - mStatus_mc.width) *.5f;
			// Centred horizontally, with its bottom edge resting on the top of the tab bar.
			mStatus_mc.y = Utils.LayoutUtils.STAGE_H - Utils.LayoutUtils.TAB_BAR_H - mStatus_mc.height;
		}
	}
}
