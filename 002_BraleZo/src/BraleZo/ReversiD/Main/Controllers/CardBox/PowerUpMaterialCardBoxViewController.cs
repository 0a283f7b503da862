/*
 * Lets the user pick materials for powering up one card, keeping the selected list, each visible
 * thumbnail's checked and disabled state, and the status panel in step. A plain tap on an
 * unchecked thumbnail runs ConfirmThenCheck, which adds the card, refreshes everything and may
 * show a confirmation whose negative answer removes it again. Every change to mMaterials is
 * followed by UpdateVisibleThumbnails and UpdateMaterials, because each thumbnail's disable reason
 * depends on the whole selection.
 */
namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using BraleZo.ReversiD.Alerts;
	using BraleZo.ReversiD.Common;
	using BraleZo.ReversiD.Main.Helpers;
	using BraleZo.ReversiD.Main.Models;
	using BraleZo.ReversiD.Main.Views.CardBox;
	using BraleZo.ReversiD.Models;
	using pumpkin.display;

	public class PowerUpMaterialCardBoxViewController : CardBoxViewController
	{
		private PowerUpValidator mPowerUpValidator;

		private ImmutablePowerUpCheckModel mPowerUpCheck;

		private MutableCardModel mPowerUpCard;

		/// <summary>
		/// The constructor keeps the caller's list object, edits it in place and passes that same
		/// object to mCompleteCallback.
		/// </summary>
		private List<ImmutableCardModel> mMaterials;

		private Action<List<ImmutableCardModel>> mCompleteCallback;

		/// <summary>
		/// Built in CreateCardBoxView; UpdateMaterials and UpdateVisibleThumbnails write to it, so
		/// they need that method to have run first.
		/// </summary>
		private PowerUpMaterialsView mMaterialsView_mc;


		#region Lifecycle

		public PowerUpMaterialCardBoxViewController(DisplayObjectContainer container, PowerUpValidator powerUpValidator, ImmutablePowerUpCheckModel powerUpCheck, MutableCardModel powerUpCard, MutableCardDeckListModel deckList, List<ImmutableCardModel> materials, Action<List<ImmutableCardModel>> completeCallback) : base(container, deckList)
		{
			this.Content = Content.CARD_BOX_POWER_UP_MATERIALS;
			this.Title = "強化 駒選択";
			this.mPowerUpValidator = powerUpValidator;
			this.mPowerUpCheck = powerUpCheck;
			this.mPowerUpCard = powerUpCard;
			this.mMaterials = materials;
			this.mCompleteCallback = completeCallback;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		#endregion


		#region Delegate

		/// <summary>
		/// A long touch opens the detail whatever the card's state; a plain tap unchecks at once,
		/// but checking goes through validation and confirmation.
		/// </summary>
		protected override void DelegateSelectCard(CardBoxView sender, int index, CardThumbnail thumb)
		{
			if(thumb.IsLongTouch) {
				PresentCardDetail(thumb);
			}
			else {
				if(thumb.Checked) {
					Uncheck(thumb.Card);
				}
				else {
					this.ConfirmThenCheck(thumb);
				}
			}
		}

		/// <summary>
		/// Thumbnails scrolled into view get their state from the current selection, so they
		/// reflect changes made while off screen.
		/// </summary>
		protected override void DelegateAppearCards(CardBoxView sender, int index, CardThumbnail thumb)
		{
			this.UpdateThumbnail(thumb);
		}

		#endregion


		/// <summary>
		/// Replaces the validator passed to the constructor with one built from the retrieved deck
		/// type list.
		/// </summary>
		protected override void OnDeckListRetrieved(MutableCardDeckTypeListModel deckTypeList)
		{
			this.mPowerUpValidator = new PowerUpValidator(deckTypeList);
		}

		protected override CardBoxView CreateCardBoxView()
		{
			// Complete returns mMaterials to the caller, clear empties the selection, and show
			// detail opens the card being powered up and reloads it in the view when the detail
			// closes.
			this.mMaterialsView_mc = new PowerUpMaterialsView(
				8, 
				this.mDeckList.DeckCount, 
				this.mPowerUpCard, 
				() => {  // complete
					this.mCompleteCallback(this.mMaterials);
				}, 
				() => {  // clear
					this.ClearAll();
				}, 
				() => {  // show detail
					this.PresentModalCardDetailView(this.mPowerUpCard, null, true, () => {
						this.mMaterialsView_mc.ReloadPowerUpCard();
					});
				}
			);
			// Runs after the field is assigned because it writes into mMaterialsView_mc, so any
			// selection passed in shows at once.
			this.UpdateMaterials();
			return this.mMaterialsView_mc;
		}

		/// <summary>
		/// Clears the list in place, so the caller's list object is emptied too.
		/// </summary>
		private void ClearAll()
		{
			this.mMaterials.Clear();
			this.UpdateVisibleThumbnails();
			this.UpdateMaterials();
		}

		/// <summary>
		/// Gold needed depends only on the material count, the other figures on the materials
		/// themselves; with three picked, gold comes from CalculateNeedGold(card, 3) and
		/// isShortGold is evaluated on the same three.
		/// </summary>
		private void UpdateMaterials()
		{
			long needGold = this.mPowerUpCheck.CalculateNeedGold(this.mPowerUpCard, this.mMaterials.Count);
			long obtainExp = this.mPowerUpCheck.CalculateActualObtainEXPAfter(this.mPowerUpCard, this.mMaterials);
			float expProgress = this.mPowerUpCheck.CalculateEXPProgressAfter(this.mPowerUpCard, this.mMaterials);
			int levelAfter = this.mPowerUpCheck.CalculateAtainLevelAfter(this.mPowerUpCard, this.mMaterials);
			long nextLevelExp = this.mPowerUpCheck.CalculateNextLevelEXPAfter(this.mPowerUpCard, this.mMaterials);
			double skillRate = this.mPowerUpCheck.CalculatePrimarySkillLevelUpRate(this.mPowerUpCard, this.mMaterials);
			double comboSkillRate = this.mPowerUpCheck.CalculateSecondarySkillLevelUpRate(this.mPowerUpCard, this.mMaterials);
			bool isShortGold = PowerUpValidator.IsShortGold(this.mPowerUpCheck, this.mPowerUpCard, this.mMaterials);
			this.mMaterialsView_mc.UpdateStatus(this.mMaterials.Count, isShortGold, needGold, obtainExp, expProgress, levelAfter, nextLevelExp, skillRate, comboSkillRate);
		}

		#region Thumb
	
		private void PresentCardDetail(CardThumbnail thumb)
		{
			// When the detail closes, a card that became protected while checked is unchecked and
			// the status recomputed; in every case its thumbnail and all visible thumbnails are
			// reloaded.
			this.PresentModalCardDetailView(thumb.Card as MutableCardModel, null, true, this.mPowerUpValidator.DeckValidator, () => { // delete
				// Remove material card of protectted. #9885
				if (thumb.Card.IsProtect && thumb.Checked) {  
					thumb.Checked = false;
					this.Uncheck(thumb.Card);
					this.UpdateMaterials();
				}

				this.mMaterialsView_mc.ReloadVisibleThumbnailAtIndex(thumb.Index);
				this.UpdateVisibleThumbnails();
			});
		}

		private void ConfirmThenCheck(CardThumbnail thumb)
		{
			if (thumb.DisableReason != CardDisableReason.AVAILABLE) {
				this.ShowDisableReasonAlert(thumb.DisableReason, thumb.Card);
				return;
			}
			
			// Taken before the add so CheckMaterialStatus can compare the rates before and after
			// it.
			double beforeSkillRate = this.mPowerUpCheck.CalculatePrimarySkillLevelUpRate(this.mPowerUpCard, this.mMaterials);
			double beforeComboSkillRate = this.mPowerUpCheck.CalculateSecondarySkillLevelUpRate(this.mPowerUpCard, this.mMaterials);

			// Add material.
			ImmutableCardModel target = thumb.Card;
			// The card is added before any confirmation, so the views already show it while the
			// alert is open; declining removes it later.
			this.mMaterials.Add(target);
			this.UpdateVisibleThumbnails();
			this.UpdateMaterials();

			// Check status.
			this.CheckMaterialStatus(target, beforeSkillRate, beforeComboSkillRate);
		}

		#endregion
		#region Unchecked

		/// <summary>
		/// Maps the status from the before/after rate comparison to a confirmation alert;
		/// USING_DECK also passes the name of the deck using the card. AVAILABLE shows nothing, and
		/// any other unlisted status is only logged, leaving the card checked.
		/// </summary>
		private void CheckMaterialStatus(ImmutableCardModel material, double beforeSkillRate, double beforeComboSkillRate)
		{
			double skillRate = this.mPowerUpCheck.CalculatePrimarySkillLevelUpRate(this.mPowerUpCard, this.mMaterials);
			double comboSkillRate = this.mPowerUpCheck.CalculateSecondarySkillLevelUpRate(this.mPowerUpCard, this.mMaterials);
			PowerUpMaterialStatus status = PowerUpValidator.ValidateMaterialWhenChecked(this.mPowerUpCard, material, beforeSkillRate, beforeComboSkillRate, skillRate, comboSkillRate);
			
			string usingDeckName;
			switch (status) {
			case PowerUpMaterialStatus.ALERT_MAX_SKILL_RATE:
				this.ConfirmMaterialAlertWhenChecked(material, AlertDefinition.Message.CONFIRM_POWER_UP_MAX_PRIMARY_SKILL_RATE);
				break;
			case PowerUpMaterialStatus.ALERT_MAX_COMBO_SKILL_RATE:
				this.ConfirmMaterialAlertWhenChecked(material, AlertDefinition.Message.CONFIRM_POWER_UP_MAX_SECONDARY_SKILL_RATE);
				break;
			case PowerUpMaterialStatus.ALERT_MAX_ALL_SKILL_RATE:
				this.ConfirmMaterialAlertWhenChecked(material, AlertDefinition.Message.CONFIRM_POWER_UP_MAX_ALL_SKILL_RATE);
				break;
			case PowerUpMaterialStatus.ALERT_MAX_SKILL:
				this.ConfirmMaterialAlertWhenChecked(material, AlertDefinition.Message.CONFIRM_POWER_UP_MAX_PRIMARY_SKILL);
				break;
			case PowerUpMaterialStatus.ALERT_MAX_COMBO_SKILL:
				this.ConfirmMaterialAlertWhenChecked(material, AlertDefinition.Message.CONFIRM_POWER_UP_MAX_SECONDARY_SKILL);
				break;
			case PowerUpMaterialStatus.ALERT_MAX_ALL_SKILL:
				this.ConfirmMaterialAlertWhenChecked(material, AlertDefinition.Message.CONFIRM_POWER_UP_MAX_ALL_SKILL);
				break;
			case PowerUpMaterialStatus.ALERT_MISMATCH_SKILLFAIRY:
				this.ConfirmMaterialAlertWhenChecked(material, AlertDefinition.Message.CONFIRM_POWER_UP_MISMATCH_SKILLFAIRY);
				break;
			case PowerUpMaterialStatus.USING_DECK:
				usingDeckName = this.mPowerUpValidator.DeckValidator.GetUsingDeckName(material);
				this.ConfirmMaterialAlertWhenChecked(material, AlertDefinition.Message.CONFIRM_POWER_UP_USING_DECK, usingDeckName);
				break;
			default:
				if(status != PowerUpMaterialStatus.AVAILABLE) {
					UnityEngine.Debug.LogError("OK as material?\n");
				}
				break;
			}
		}

		/// <summary>
		/// Only the negative button unchecks the card; any other choice keeps it.
		/// </summary>
		private void ConfirmMaterialAlertWhenChecked(ImmutableCardModel card, AlertDefinition.Message message, string description = null)
		{
			AlertsFactory.CreateConfirmPowerUpMaterial(CameraHelper.AlertLayer, message, description, (alert, index) => {
				if (alert.IsSelectNegative)  {
					this.Uncheck(card);
				}
			});
		}

		/// <summary>
		/// List.Remove drops the first equal entry and does nothing if the card is absent, so the
		/// views are still refreshed.
		/// </summary>
		private void Uncheck(ImmutableCardModel card)
		{
			this.mMaterials.Remove(card);
			this.UpdateVisibleThumbnails();
			this.UpdateMaterials();
		}

		#endregion


		#region Update Disabled / checked

		/// <summary>
		/// Only visible thumbnails are refreshed here; the rest are updated through
		/// DelegateAppearCards when they appear.
		/// </summary>
		private void UpdateVisibleThumbnails()
		{
			CardThumbnail[] thumbs = this.mMaterialsView_mc.GetVisibleThumbnails();
			int length = thumbs.Length;
			for(int i = 0; i < length; i++) {
				this.UpdateThumbnail(thumbs[i]);
			}
		}

		/// <summary>
		/// Both rates are recalculated for each thumbnail, so refreshing N visible thumbnails
		/// computes them N times.
		/// </summary>
		private void UpdateThumbnail(CardThumbnail thumb)
		{
			// disable
			thumb.DisableReason = this.mPowerUpValidator.ValidateMaterials(this.mPowerUpCheck, this.mPowerUpCard, this.mMaterials, thumb.Card, 
				this.mPowerUpCheck.CalculatePrimarySkillLevelUpRate(this.mPowerUpCard, this.mMaterials), 
				this.mPowerUpCheck.CalculateSecondarySkillLevelUpRate(this.mPowerUpCard, this.mMaterials)
			);

			// checked
			thumb.Checked = this.mMaterials.Contains(thumb.Card);
		}

		#endregion


		#region Alert

		/// <summary>
		/// MAX_SELECTED passes the same literal 8 that CreateCardBoxView gives the view, LEADER
		/// looks up the deck using the card as leader, and SHORT_GOLD computes the missing gold
		/// and, on a positive answer, switches to the card box sale tab. Unlisted reasons are only
		/// logged.
		/// </summary>
		private void ShowDisableReasonAlert(CardDisableReason reason, ImmutableCardModel card)
		{
			var container = CameraHelper.AlertLayer;
			switch (reason) {
			case CardDisableReason.MAX_LEVEL:
				AlertsFactory.CreateMaxLevelAfterPowerUp(container);
				break;
			case CardDisableReason.MAX_SELECTED:
				AlertsFactory.CreateCantPowerUpForTooMany(container, 8);
				break;
			case CardDisableReason.POWERUP_TARGET:
				AlertsFactory.CreateCantPowerUpForTarget(container);
				break;
			case CardDisableReason.LEADER: {
					string name = this.mPowerUpValidator.DeckValidator.GetUsingDeckNameAsLeader(card);
					AlertsFactory.CreateCantPowerUpForUsingLeaderCard(container, name);
				}
				break;
			case CardDisableReason.DECK:
				AlertsFactory.CreateCantPowerUpForDeckCreate(container);
				break;
			case CardDisableReason.PROTECTED:
				AlertsFactory.CreateCantPowerUpForProtectedMaterial(container);
				break;
			case CardDisableReason.SHORT_GOLD: {
					long shortGold = PowerUpValidator.ShortGold(this.mPowerUpCheck, this.mPowerUpCard, this.mMaterials);
					AlertsFactory.CreateShortGold(container, shortGold, (alert, index) => {
						if (alert.IsSelectPositive) {
							TabBarController.Select(TabContent.CARD_BOX, Content.CARD_BOX_SALE);
						}
					});
				}
				break;
			case CardDisableReason.MISMATCH_SKILL:
				AlertsFactory.CreateCantPowerUpSkill(container);
				break;
			case CardDisableReason.MAX_ALL_SKILL_RATE:
				AlertsFactory.CreateCantPowerUpMaxAllSkillRate(container);
				break;
			case CardDisableReason.MAX_SKILL_RATE:
				AlertsFactory.CreateCantPowerUpMaxSkillRate(container);
				break;
			case CardDisableReason.MAX_COMBO_SKILL_RATE:
				AlertsFactory.CreateCantPowerUpMaxComboSkillRate(container);
				break;
			default:
				UnityEngine.Debug.LogError("Invalid disable reason? Check your logic.\n" + reason.ToString());
				break;
			}
		}

		#endregion

	}
}
