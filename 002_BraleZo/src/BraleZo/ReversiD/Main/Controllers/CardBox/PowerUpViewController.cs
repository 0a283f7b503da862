/*
 * Runs the power-up flow for one base card: it fetches a check model, shows a top view with
 * predicted results, lets the user pick materials in a pushed
 * PowerUpMaterialCardBoxViewController, then sends the power-up request. On success it updates
 * local deck and user data, preloads assets, plays an animation and shows a before/after detail
 * modal. MainScene is locked from each request until its callback, and views are swapped by first
 * removing all of them.
 */
namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using BraleZo.ReversiD.Alerts;
	using BraleZo.ReversiD.Assets;
	using BraleZo.ReversiD.Main.Helpers;
	using BraleZo.ReversiD.Main.Models;
	using BraleZo.ReversiD.Main.Views.CardBox;
	using BraleZo.ReversiD.Models;
	using BraleZo.ReversiD.Views;
	using pumpkin.display;
	using BraleZo.ReversiD.Utils;

	public class PowerUpViewController : AppViewController
	{
		private MutableCardModel mBaseCard;

		/// <summary>
		/// Replaced by the picker's list on completion, stripped of protected cards on each Appear,
		/// and reset after a power-up.
		/// </summary>
		private List<ImmutableCardModel> mMaterials;

		private ImmutablePowerUpCheckModel mPowerUpCheck;

		private ImmutablePowerUpResultModel mResult;

		private PowerUpValidator mPowerUpValidator;

		private MutableCardDeckListModel mDeckList;

		private PowerUpTopView mTopView_mc;

		private PowerUpAnimationView mAnimationView_mc;


		#region Lifecycle

		public PowerUpViewController(AppDisplayObjectContainer container, PowerUpValidator powerUpValidator, MutableCardDeckListModel deckList, MutableCardModel card) : base(container)
		{
			this.Content = Content.CARD_BOX_POWER_UP;
			this.Title = "強化 合成";
			
			this.mPowerUpValidator = powerUpValidator;
			this.mDeckList = deckList;
			this.mBaseCard = card;
			this.mMaterials = new List<ImmutableCardModel>();
		}

		/// <summary>
		/// Protected cards are dropped first. Without a check model it is fetched and the top view
		/// added in the callback; otherwise the top view is rebuilt only if Disappear or the picker
		/// removed it.
		/// </summary>
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			
			this.CheckMaterials();

			if (this.mPowerUpCheck == null) {
				this.RetrievePowerUpCheck();
			}
			else if (this.mTopView_mc == null) {
				this.AddTopView();
			}
		}

		public override void Disappear(bool animated)
		{
			this.RemoveAllViews();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			this.RemoveAllViews();
			base.Destroy();
		}

		#endregion


		#region PowerUpCheck

		/// <summary>
		/// Both callbacks unlock the scene locked below; on failure, closing the alert pops this
		/// controller. This request carries the base card's Id, whereas the power-up request uses
		/// its UqId.
		/// </summary>
		private void RetrievePowerUpCheck()
		{
			CardBoxPowerUpCheckAPI api = new CardBoxPowerUpCheckAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, check) => {
				MainScene.Instance.Unlock();
				this.mPowerUpCheck = check;
				this.AddTopView();
			}, (sender, apiError) => {
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {
					this.NavigationController.PopViewController();
				}, "閉じる");
			});
			MainScene.Instance.Lock(true);
			api.Send(this.mBaseCard.Id);
		}

		private void AddTopView()
		{
			this.RemoveAllViews();
			this.mTopView_mc = new PowerUpTopView(this.mBaseCard, (card, isLongTouch) => {
				this.SelectCard(card, isLongTouch);
			}, () => {
				this.PushMaterialsViewController();
			}, () => {
				this.ExecPowerUp();
			});
			this.UpdateTopView();
		}

		private void RemoveTopView()
		{
			if (this.mTopView_mc != null) {
				this.mTopView_mc.Destroy();
				this.mView_mc.removeChild(this.mTopView_mc);
				this.mTopView_mc = null;
			}
		}

		#endregion


		#region Recipe cards

		/// <summary>
		/// Tapping the base card itself, matched by UqId, leaves the screen; any other card opens
		/// the picker.
		/// </summary>
		private void SelectCard(ImmutableCardModel card, bool isLongTouch)
		{
			if (isLongTouch) {
				this.PresentCardDetail(card);
			}
			else {
				// Dismiss if same as base card.
				if (this.mBaseCard.UqId == card.UqId) {
					this.NavigationController.PopViewController();
				}
				else {
					this.PushMaterialsViewController();
				}
			}
		}

		private void PresentCardDetail(ImmutableCardModel card)
		{
			// When the detail closes, the card is removed from the selection if it is now
			// protected, and the top view recomputed.
			this.PresentModalCardDetailView(card as MutableCardModel, null, true, this.mPowerUpValidator.DeckValidator, () => {
				// Update recipe card.
				this.mTopView_mc.ReloadPowerUpCard();

				// Remove from material if changed card of protected.
				if (this.mMaterials.Contains(card) && card.IsProtect) {
					this.mMaterials.Remove(card);
				}
				
				this.UpdateTopView();
			});
		}

		/// <summary>
		/// Gold depends only on the material count: with two materials it is
		/// CalculateNeedGold(baseCard, 2). The view is re-added as a child on every call.
		/// </summary>
		private void UpdateTopView()
		{
			long needGold = this.mPowerUpCheck.CalculateNeedGold(this.mBaseCard, this.mMaterials.Count);
			long obtainExp = this.mPowerUpCheck.CalculateActualObtainEXPAfter(this.mBaseCard, this.mMaterials);
			float expProgress = this.mPowerUpCheck.CalculateEXPProgressAfter(this.mBaseCard, this.mMaterials);
			int levelAfter = this.mPowerUpCheck.CalculateAtainLevelAfter(this.mBaseCard, this.mMaterials);
			long nextLevelExp = this.mPowerUpCheck.CalculateNextLevelEXPAfter(this.mBaseCard, this.mMaterials);
			double skillRate = this.mPowerUpCheck.CalculatePrimarySkillLevelUpRate(this.mBaseCard, this.mMaterials);
			double comboSkillRate = this.mPowerUpCheck.CalculateSecondarySkillLevelUpRate(this.mBaseCard, this.mMaterials);
			this.mTopView_mc.Update(needGold, obtainExp, expProgress, levelAfter, nextLevelExp, skillRate, comboSkillRate, this.mMaterials);
			this.mView_mc.addChild(this.mTopView_mc);
		}

		/// <summary>
		/// Hides both bars and halves BGM volume; the animation's end restores the default volume
		/// and moves on to the result detail.
		/// </summary>
		private void AddAnimationView()
		{
			this.RemoveAllViews();
			this.NavigationController.NavigationBar.Hidden = true;
			if (this.TabBarController != null) {
				this.TabBarController.TabBar.Hidden = true;
			}
			AudioUtils.SetBGMVolume(0.5f);
			this.mAnimationView_mc = new PowerUpAnimationView(this.mBaseCard, this.mMaterials, this.mResult);
			this.mView_mc.addChild(this.mAnimationView_mc);
			this.mAnimationView_mc.StartAnimation((sender) => {
				AudioUtils.SetBGMVolume(AudioUtils.DEFAULT_VOLUME);
				this.AddAfterCardDetailView();
			});
		}

		private void RemoveAnimationView()
		{
			if (this.mAnimationView_mc != null) {
				this.mAnimationView_mc.Destroy();
				this.mView_mc.removeChild(this.mAnimationView_mc);
				this.mAnimationView_mc = null;
			}
		}

		private void AddAfterCardDetailView()
		{
			this.RemoveAllViews();
			MainScene.Instance.Unlock();
			if (this.TabBarController != null) {
				this.TabBarController.TabBar.Hidden = false;
			}
			this.NavigationController.NavigationBar.Title = this.Title + "結果";
			this.PresentCardDetailAfterPowerUp();
		}

		private void RemoveAllViews()
		{
			this.RemoveTopView();
			this.RemoveAnimationView();
		}

		/// <summary>
		/// The picker gets a copy, so its edits reach this controller only through the complete
		/// callback. With [A, B] selected, adding C and leaving without completing keeps [A, B]
		/// here.
		/// </summary>
		private void PushMaterialsViewController()
		{
			this.RemoveTopView();
			List<ImmutableCardModel> newMaterials = new List<ImmutableCardModel>(this.mMaterials);
			PowerUpMaterialCardBoxViewController vc = new PowerUpMaterialCardBoxViewController(this.NavigationController.ContentView, this.mPowerUpValidator, this.mPowerUpCheck, this.mBaseCard, this.mDeckList, newMaterials, (materials) => {
				// complete
				this.mMaterials = materials;
				this.NavigationController.PopViewController();
			});
			this.NavigationController.PushViewController(vc);
		}

		/// <summary>
		/// Builds a new list instead of filtering in place, so the list object returned by the
		/// picker is left unchanged.
		/// </summary>
		private void CheckMaterials()
		{
			List<ImmutableCardModel> newMaterials = new List<ImmutableCardModel>();
			this.mMaterials.ForEach((material) => {
				if (!material.IsProtect) {
					newMaterials.Add(material);
				}
			});
			this.mMaterials = newMaterials;
		}

		#endregion


		#region Exec

		/// <summary>
		/// When ContainARankCard matches, the user is asked first and a positive answer re-enters
		/// with force true, skipping the question. Gold, EXP and both rates are then computed from
		/// the same selection and sent with the base card's UqId.
		/// </summary>
		private void ExecPowerUp(bool force = false)
		{			
			if (!force && this.mPowerUpCheck.ContainARankCard(this.mMaterials)) {
				AlertsFactory.CreatePowerUpARank(CameraHelper.AlertLayer, (sender, index) => {
					if (sender.IsSelectPositive) {
						this.ExecPowerUp(true);
					}
				}); 
				return;
			}

			MainScene.Instance.Lock(true);
			this.DisconnectPvP();

			CardBoxPowerUpAPI api = new CardBoxPowerUpAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, result) => {
				this.OnPowerUpSuccess(result);
			}, (sender, apiError) => {
				this.OnPowerUpError(apiError);
			});
			long gold = this.mPowerUpCheck.CalculateNeedGold(this.mBaseCard, this.mMaterials.Count);
			long exp = this.mPowerUpCheck.CalculateObtainEXPAfter(this.mBaseCard, this.mMaterials);
			double rate = this.mPowerUpCheck.CalculatePrimarySkillLevelUpRate(this.mBaseCard, this.mMaterials);
			double comboRate = this.mPowerUpCheck.CalculateSecondarySkillLevelUpRate(this.mBaseCard, this.mMaterials);
			api.Send(this.mBaseCard.UqId, this.mMaterials, gold, exp, rate, comboRate);
		}

		/// <summary>
		/// The result card replaces the base card and each material is removed, in both the deck
		/// list and the validator's deck data, before user values are updated; VC only when
		/// present. The base card's assets are preloaded, with the "Main" key on tablets, before
		/// unlocking and animating.
		/// </summary>
		private void OnPowerUpSuccess(ImmutablePowerUpResultModel result)
		{
			this.mResult = result;

			// Change deck list.
			this.mDeckList.ChangeCard(this.mBaseCard, this.mResult.CardAfter);
			this.mPowerUpValidator.DeckValidator.ChangeCard(this.mBaseCard, this.mResult.CardAfter);

			// Remove deck list.
			foreach (ImmutableCardModel material in this.mMaterials) 
			{
				this.mDeckList.RemoveCardByUqId(material.UqId);
				this.mPowerUpValidator.DeckValidator.RemoveCardByUqId(material.UqId);
			}

			// Change user atttributes.
			UserManager.Instance.UpdatePowerUpResult(this.mResult.Gold.After, this.mResult.CurrentCard.After);
			if (this.mResult.VC != null) {
				UserManager.Instance.ChangeVC(this.mResult.VC.After);
			}

			// Preload.
			List<string> ids = new List<string>();
			ids.Add(this.mBaseCard.Id);
			Routine2 routine = Routine2.Serial(
				AssetBundleUtils.PreloadCharas(ids, (UnityUtils.IsTablet) ? "Main" : "512"),
				Routine2.Func(() => {
					MainScene.Instance.Unlock();
					this.AddAnimationView();
				})
			);
			UnityUtils.StartCoroutine(routine);
		}

		/// <summary>
		/// Reconnects PvP and unlocks as the request's setup is undone, then shows the error;
		/// closing it pops this controller.
		/// </summary>
		private void OnPowerUpError(APIError apiError)
		{
			this.ConnectPvP();
			MainScene.Instance.Unlock();
			AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {
				this.NavigationController.PopViewController();
			}, "閉じる");			
		}

		#endregion
		#region Final view

		/// <summary>
		/// Without a reward, the deck validator is attached, and when CheckNavigationFromCardDetail
		/// returns true on close only the modal is destroyed; otherwise FinishPowerUp runs too.
		/// </summary>
		private void PresentCardDetailAfterPowerUp()
		{
			bool hasLiliaNavReward = this.mResult.LiliaReward != null;
			CardDetailViewController controller = null;
			controller = new CardDetailViewController(CameraHelper.ModalLayer, this.mBaseCard, this.mResult.CardAfter, (parent) => {
				if (!hasLiliaNavReward && this.CheckNavigationFromCardDetail(controller)) {
					this.DestroyPresentModalCardDetailView(controller);
					return;
				}
				this.DestroyPresentModalCardDetailView(controller);
				this.FinishPowerUp();
			});
			if (!hasLiliaNavReward) {
				controller.SetDeckValidator(this.mPowerUpValidator.DeckValidator);
			}
			controller.Appear(true);
		}

		/// <summary>
		/// A reward shows its panel first and BackTop runs when it closes; otherwise BackTop runs
		/// at once.
		/// </summary>
		private void FinishPowerUp()
		{
			if (this.mResult != null &&	this.mResult.LiliaReward != null) {
				LiliaNavMainPanelViewController jobNavMainPanel = LiliaNavMainPanelViewController.Create(CameraHelper.ModalLayer, () => { 
					this.BackTop();
				}, 0.1f);
				jobNavMainPanel.ShowWhenCompletedStatus(this.mResult.LiliaReward);
			}
			else {
				this.BackTop();
			}
		}

		/// <summary>
		/// The new base is taken from mResult before mResult is cleared, so that order matters. If
		/// the new base no longer validates as AVAILABLE, this controller pops instead of showing
		/// the top view.
		/// </summary>
		private void BackTop()
		{
			this.ConnectPvP();
			this.mMaterials = new List<ImmutableCardModel>();
			this.mBaseCard = this.mResult.CardAfter;
			this.mResult = null;
			CardDisableReason reason = PowerUpValidator.ValidatePowerUp(this.mBaseCard);
			if ((reason == CardDisableReason.AVAILABLE)) {
				this.AddTopView(); // update status.
			}
			else {
				this.NavigationController.PopViewController();
			}
		}

		#endregion
	}
}
