/*
 * Drives the screen where the player picks material cards to feed into powering up one target
 * card, built on the shared card-box controller. The constructor captures the target card, a
 * material list owned by the caller and a completion callback, and restores tab state from a cache
 * that Destroy writes back. On appear it adds the tab view (unless opened in same-skill mode), a
 * status panel and the card grid, then fills the panel from the power-up check model. Selecting,
 * deselecting and clearing all change the material list first and then refresh the visible
 * thumbnails and the status panel, so the list alone decides which cards show as checked. The
 * status panel's complete button hands the list back through the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers
{
	/// <summary>
	/// カード強化の素材選択画面を制御するクラス
	/// </summary>
	public class PowerUpMaterialCardBoxViewController : AbstractCardBoxViewController
	{
		/// <summary>
		/// The tab the screen opens on; when it is SAME_SKILL, both the tab bar and the header are
		/// left out.
		/// </summary>
		private CardBoxStateType mTargetCardBoxStateType;
		private PowerUpValidator mPowerUpValidator;
		private ImmutablePowerUpCheckModel mPowerUpCheck;
		private MutableCardModel mPowerUpTargetCard;
		/// <summary>
		/// The caller's list is kept by reference and changed in place by Add, Remove and Clear, so
		/// the caller sees every selection change, and the same list is handed to the completion
		/// callback.
		/// </summary>
		private List<ImmutableCardModel> mCurrentMaterialList;
		private Action<List<ImmutableCardModel>> mCompleteCallback;
		/// <summary>
		/// Created in AddStatusView on appear and set to null in RemoveStatusView on disappear;
		/// GetCardBoxBottomMargin and UpdateMaterials read it without a null check, so they rely on
		/// the view being present.
		/// </summary>
		private PowerUpMaterialsStatusView mStatus_mc;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="container">当クラスを管理するコンテナのクラス</param>
		/// <param name="cardBoxStateType">カードボックスの状態</param>
		/// <param name="powerUpValidator">カード強化に関する検証を行うクラス</param>
		/// <param name="powerUpCheck">素材消費チェッククラス</param>
		/// <param name="powerUpTargetCard">強化対象となるカードのモデル</param>
		/// <param name="currentMaterialList">現在の素材リスト</param>
		/// <param name="completeCallback">コールバック</param>
		public PowerUpMaterialCardBoxViewController(
			DisplayObjectContainer container,
			CardBoxStateType cardBoxStateType,
			PowerUpValidator powerUpValidator,
			ImmutablePowerUpCheckModel powerUpCheck,
			MutableCardModel powerUpTargetCard,
			List<ImmutableCardModel> currentMaterialList,
			Action<List<ImmutableCardModel>> completeCallback
		) : base(container, DeckType.NORMAL, powerUpValidator.DeckValidator)
		{
			Content = Content.CARD_BOX_POWER_UP_MATERIALS;
			Title = "強化 駒選択";
			mTargetCardBoxStateType = cardBoxStateType;
			mPowerUpValidator = powerUpValidator;
			mPowerUpCheck = powerUpCheck;
			mPowerUpTargetCard = powerUpTargetCard;
			mCurrentMaterialList = currentMaterialList;
			mCompleteCallback = completeCallback;
			// Restores per-tab state saved under the POWER_UP_MATERIAL key; Destroy stores it back
			// under the same key, so tab choices carry over to the next instance of this screen.
			mCardBoxStates = CardBoxStateCache.Get(CardBoxCacheKey.POWER_UP_MATERIAL);
		}

		/// <summary>
		/// この画面を表示させる時の処理
		/// </summary>
		/// <param name="animated">表示をアニメーションさせるか否か</param>
		/// <param name="destinationContent">遷移先画面のコンテント</param>
		/// <param name="navigationOptions">このクラスに必要な設定情報</param>
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			// The base appear runs first, and only then are this screen's own views built and
			// filled.
			base.Appear(animated, destinationContent, navigationOptions);
			StartAppearTask();
		}

		/// <summary>
		/// この画面を非表示にする時の処理
		/// </summary>
		/// <param name="animated">表示をアニメーションさせるか否か</param>
		public override void Disappear(bool animated)
		{
			// The status view is torn down before the base disappear runs; a later Appear builds a
			// fresh one.
			RemoveStatusView();
			base.Disappear(animated);
		}

		/// <summary>
		/// 当クラスの破棄を行います
		/// </summary>
		public override void Destroy()
		{
			CardBoxStateCache.Set(CardBoxCacheKey.POWER_UP_MATERIAL, mCardBoxStates);
			base.Destroy();
		}

		/// <summary>
		/// カードボックスの下の余白を取得します。
		/// </summary>
		protected override float GetCardBoxBottomMargin()
		{
			// The margin is the height from the status panel's top edge to the stage bottom, less
			// 10; for example, a stage height of 960 and a panel y of 800 give 160 - 10 = 150.
			var baseValue = LayoutUtils.STAGE_H - mStatus_mc.y;
			return baseValue - 10f;
		}

		/// <summary>
		/// 外部から指定された状態で表示していいカードボックスの状態のリストを取得します
		/// この処理はAbstractCardBoxViewControllerでのタブの切り替え処理で使用する為継承必須です
		/// </summary>
		protected override List<CardBoxStateType> GetDisplayableCardBoxStateTypeList()
		{
			// These three tabs are offered in this order when tabs are switched.
			var returnValue = new List<CardBoxStateType>();
			returnValue.Add(CardBoxStateType.NORMAL);
			returnValue.Add(CardBoxStateType.REINFORCE);
			returnValue.Add(CardBoxStateType.SAME_SKILL);
			return returnValue;
		}

		/// <summary>
		/// カードボックスの状態を作る処理
		/// </summary>
		protected override ICardBoxState CreateCardBoxState(CardBoxStateType newCardBoxState)
		{
			switch (newCardBoxState)
			{
				case CardBoxStateType.NORMAL:
				case CardBoxStateType.REINFORCE:
					return base.CreateCardBoxState(newCardBoxState);
				case CardBoxStateType.SAME_SKILL:
					// The same-skill tab uses its own state built around the target card instead
					// of the base implementation.
					return new SameSkillCardBoxState(mPowerUpTargetCard);
				default:
					// An unknown type is logged and gets a null state.
					Debug.LogError("subcrass override.Invalid CardBoxStateType is " + newCardBoxState);
					return null;
			}
		}

		/// <summary>
		/// 指定されたカードボックスタブの状態に応じたフィルタ条件を作る処理
		/// </summary>
		protected override CardFilterInfoList CreateCurrentFilterInfoList()
		{
			switch (CurrentCardBoxStateType)
			{
				case CardBoxStateType.NORMAL:
				case CardBoxStateType.REINFORCE:
					// Normal and reinforce tabs share one filter builder, fed the target card, the
					// deck validator, the current tab's checked filter indices and the tab type.
					return CardFilterFactory.CreatePowerUpMaterialCardBox(mPowerUpTargetCard, mDeckValidator, CurrentCardBoxState.CheckedFilterIndexList, CurrentCardBoxStateType);
				case CardBoxStateType.SAME_SKILL:
					// The same-skill tab returns no filter list, unlike the other two tabs.
					return null;
				default:
					Debug.LogError("Invalid CurrentCardBoxStateType." + CurrentCardBoxStateType);
					return null;
			}
		}

		/// <summary>
		/// 指定されたカードボックスタブの状態に応じたソート条件を作る処理
		/// </summary>
		protected override CardSortInfo CreateCurrentCardSortInfo()
		{
			return CardSortInfoFactory.GetPowerUpMaterialCardBox(CurrentCardBoxStateType);
		}

		/// <summary>
		/// 初期ロード時のカードボックスの状態を返す処理
		/// </summary>
		protected override CardBoxStateType GetFirstCardBoxStateType()
		{
			return mTargetCardBoxStateType;
		}

		/// <summary>
		/// カードボックスのタブが必要か
		/// </summary>
		protected override bool CardBoxTabViewRequired()
		{
			// Opening in SAME_SKILL mode hides the tab bar, so the user cannot switch to another
			// tab from there.
			return mTargetCardBoxStateType != CardBoxStateType.SAME_SKILL;
		}

		/// <summary>
		/// カードボックスのヘッダーが必要か
		/// </summary>
		protected override bool CardBoxHeaderRequired()
		{
			return mTargetCardBoxStateType != CardBoxStateType.SAME_SKILL;
		}

		/// <summary>
		/// カードボックス上のCardThumbを選択した行われる処理
		/// </summary>
		protected override void OnSelectCard(CardThumbnail thumb)
		{
			//NOTE: ロングタッチで詳細表示
			if (thumb.IsLongTouch)
			{
				// A long touch only opens the card detail and never toggles the selection.
				PresentCardDetail(thumb);
				return;
			}

			//NOTE: 選択済みならチェックを外して、未選択なら強化処理
			if (thumb.Checked)
			{
				// Touching a checked card removes it from the material list.
				Uncheck(thumb.Card);
			}
			else
			{
				// Touching an unchecked card goes through the disable check and may add it.
				ConfirmThenCheck(thumb);
			}
		}

		/// <summary>
		/// 表示対象のカードを子クラスに委譲して処理する際に呼び出される
		/// </summary>
		/// <param name="index">セルのnum。0byte</param>
		/// <param name="thumb">状態を適用したいCardThumbView</param>
		protected override void DelegateAppearCard(int index, CardThumbnail thumb)
		{
			// The index is not used; each appearing cell is simply brought in line with the
			// current material list.
			UpdateThumbnail(thumb);
		}

		/// <summary>
		/// CardThumbの状態を更新させる
		/// </summary>
		/// <param name="thumb">状態を更新したいCardThumb</param>
		protected override void UpdateThumbnail(CardThumbnail thumb)
		{
			base.UpdateThumbnail(thumb);
			// The disable reason is recomputed against the current material list, so a card's
			// reason can change as other cards are added or removed.
			thumb.DisableReason = mPowerUpValidator.ValidateMaterials(mPowerUpCheck, mPowerUpTargetCard, mCurrentMaterialList, thumb.Card);
			// The checked mark comes only from list membership, never from the thumbnail's
			// previous state.
			thumb.Checked = mCurrentMaterialList.Contains(thumb.Card);
		}

		/// <summary>
		/// VisibleState.APPEARING時の処理
		/// </summary>
		private void StartAppearTask()
		{
			// Views must exist before UpdateMaterials, which writes into both the status panel and
			// the card box view.
			AddViews();
			UpdateMaterials();
		}

		/// <summary>
		/// 各種Viewを追加する
		/// </summary>
		private void AddViews()
		{
			if (CardBoxTabViewRequired())
			{
				AddTabView();
			}
			// The status view is added before the card box view; GetCardBoxBottomMargin reads its
			// y position.
			AddStatusView();
			AddCardBoxView();
		}

		/// <summary>
		/// ステータスビューを追加する
		/// </summary>
		private void AddStatusView()
		{
			mStatus_mc = new PowerUpMaterialsStatusView(
				completeCallback: () =>
				{
					// Hands back the live material list, not a copy.
					mCompleteCallback(mCurrentMaterialList);
				},
				clearCallback: () =>
				{
					ClearAll();
				},
				powerUpCardSelectCallback: () =>
				{
					// Touching the target card in the panel opens its detail; the last callback
					// receives the sold card, or null if nothing was sold.
					PresentNavigatablePosessionCardDetail(mPowerUpTargetCard, null, true, mDeckValidator, null, (saledCard) =>
					 {
						 if (saledCard != null)
						 {
							 // Any sale from this detail removes that card and leaves for the
							 // power-up top screen.
							 RemoveCard(saledCard);
							 MainSceneHelper.SelectTab(TabContent.CARD_BOX, Content.CARD_BOX_POWER_UP_TOP);
						 }
						 else
						 {
							 // With no sale, the target card display and the visible thumbnails
							 // are reloaded.
							 mStatus_mc.ReloadPowerUpCard();
							 mCardBoxView_mc.ReloadVisibleThumbnails();
						 }
					 });
				}
			);
			// Placed at the bottom centre with a 10 offset; its y then fixes the card box bottom
			// margin.
			AddToBottomCenter(mStatus_mc, 10f);
		}

		/// <summary>
		/// ステータス用のViewを削除する
		/// </summary>
		private void RemoveStatusView()
		{
			if (mStatus_mc == null)
			{
				// Returns early, so calling this before appear or a second time does nothing.
				return;
			}

			// The view is destroyed, detached from its parent, then the field is cleared so the
			// null guard above works next time.
			mStatus_mc.Destroy();
			mStatus_mc.parent.removeChild(mStatus_mc);
			mStatus_mc = null;
		}

		/// <summary>
		/// リストを空にして、表示している情報を更新する
		/// </summary>
		private void ClearAll()
		{
			// Empties the list in place and then refreshes thumbnails and the status panel, the
			// same order Uncheck uses.
			mCurrentMaterialList.Clear();
			UpdateVisibleThumbnails();
			UpdateMaterials();
		}

		/// <summary>
		/// 素材リストをアップデートする
		/// </summary>
		private void UpdateMaterials()
		{
			// Needed gold depends only on the target card and the number of materials; the other
			// values take the whole list.
			var calcNeedGold = mPowerUpCheck.CalculateNeedGold(mPowerUpTargetCard, mCurrentMaterialList.Count);
			var calcActualObtainEXP = mPowerUpCheck.CalculateActualObtainEXPAfter(mPowerUpTargetCard, mCurrentMaterialList);
			var calcEXPProgress = mPowerUpCheck.CalculateEXPProgressAfter(mPowerUpTargetCard, mCurrentMaterialList);
			var calcAtainLevel = mPowerUpCheck.CalculateAtainLevelAfter(mPowerUpTargetCard, mCurrentMaterialList);
			var calcNextLevelEXP = mPowerUpCheck.CalculateNextLevelEXPAfter(mPowerUpTargetCard, mCurrentMaterialList);
			var calcSkillLevelRate = mPowerUpCheck.CalculatePrimarySkillLevelUpRate(mPowerUpTargetCard, mCurrentMaterialList);
			var calcComboSkillLevelRate = mPowerUpCheck.CalculateSecondarySkillLevelUpRate(mPowerUpTargetCard, mCurrentMaterialList);
			var availablePlusHP = mPowerUpCheck.CalculateAvailableHPPlus(mPowerUpTargetCard, mCurrentMaterialList);
			var availablePlusATK = mPowerUpCheck.CalculateAvailableATKPlus(mPowerUpTargetCard, mCurrentMaterialList);
			mStatus_mc.Update(mPowerUpTargetCard, calcNeedGold, calcActualObtainEXP, calcEXPProgress, calcAtainLevel,
				calcNextLevelEXP, calcSkillLevelRate, calcComboSkillLevelRate, availablePlusHP, availablePlusATK);

			var isShortGold = PowerUpValidator.IsShortGold(mPowerUpCheck, mPowerUpTargetCard, mCurrentMaterialList);
			// Eight is the selection cap, the same number passed to the too-many alert. With 8
			// selected, the max message wins even when gold is also short.
			var isMaxCount = (mCurrentMaterialList.Count >= 8);
			if (isMaxCount)
			{
				mCardBoxView_mc.UpdateMessage("ErrorsMaxSelected_8");
			}
			else if (isShortGold)
			{
				mCardBoxView_mc.UpdateMessage("ErrorsShortGold");
			}
			else
			{
				// Null clears any earlier message.
				mCardBoxView_mc.UpdateMessage(null);
			}
		}

		/// <summary>
		/// カード詳細の表示を行う
		/// </summary>
		/// <param name="thumb">詳細を表示したいカードのCardThumb</param>
		private void PresentCardDetail(CardThumbnail thumb)
		{
			// The as cast gives null if the card is not a MutableCardModel.
			var intentModel = thumb.Card as MutableCardModel;
			// Does nothing; the detail screen still needs a continue action.
			var continueAction = new Action<Content, ImmutableCardModel>((toContent, targetCard) =>
			{
			});
			var refreshAction = new Action<ImmutableCardModel>(saledCard =>
			 {
				 if (saledCard != null)
				 {
					 //NOTE: 売却により削除されたのでビューから削除
					 RemoveCard(saledCard);
					 // If the target card itself was sold, this screen has nothing to power up and
					 // returns to the power-up top.
					 if (saledCard == mPowerUpTargetCard)
					 {
						 //NOTE: 強化対象が売却されたので戻る
						 MainSceneHelper.SelectTab(TabContent.CARD_BOX, Content.CARD_BOX_POWER_UP_TOP);
					 }
					 else
					 {
						 // A sold material is also dropped from the material list, and the visible
						 // thumbnails are reloaded.
						 Uncheck(saledCard);
						 mCardBoxView_mc.ReloadVisibleThumbnails();
					 }
				 }
				 else
				 {
					 // A card that became protected while selected is removed from the materials.
					 if (thumb.Card.IsProtect && thumb.Checked)
					 {
						 Uncheck(thumb.Card);
					 }
					 if (thumb.Card == mPowerUpTargetCard)
					 {
						 mStatus_mc.ReloadPowerUpCard();
					 }
					 // The touched cell is reloaded, then the rest of the visible thumbnails are
					 // refreshed against the list.
					 mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(thumb.Index);
					 UpdateVisibleThumbnails();
				 }
			 });
			PresentNavigatablePosessionCardDetail(intentModel, null, true, mPowerUpValidator.DeckValidator, continueAction, refreshAction);
		}

		/// <summary>
		/// 確認アラートの表示を行い、チェックを行う
		/// </summary>
		/// <param name="thumb">選択されたカードのCardThumb</param>
		private void ConfirmThenCheck(CardThumbnail thumb)
		{
			// A disabled card shows its reason alert and is never added.
			if (thumb.DisableReason != CardDisableReason.NONE)
			{
				ShowDisableReasonAlert(thumb.DisableReason, thumb.Card);
				return;
			}

			//NOTE: 素材選択時にチェックに使用するデータを取得
			var beforeSkillRate = mPowerUpCheck.CalculatePrimarySkillLevelUpRate(mPowerUpTargetCard, mCurrentMaterialList);
			// The skill rates are taken before the card is added, so the confirmation can compare
			// them with the rates after the add.
			var beforeComboSkillRate = mPowerUpCheck.CalculateSecondarySkillLevelUpRate(mPowerUpTargetCard, mCurrentMaterialList);

			//NOTE: ここまで来たら無条件で質問を行い続ける
			var card = thumb.Card;
			// The card is added right away, before any confirmation; a negative answer later
			// removes it through Uncheck.
			mCurrentMaterialList.Add(card);
			UpdateVisibleThumbnails();
			UpdateMaterials();
			ShowConfirmAlertIfRequired(card, beforeSkillRate, beforeComboSkillRate);
		}

		/// <summary>
		/// 素材選択時のアラートを表示して、その処理を行う
		/// </summary>
		/// <param name="material">素材の選択に使用したカードのモデル</param>
		/// <param name="beforeSkillRate">行動の倍率</param>
		/// <param name="beforeComboSkillRate">連携行動の倍率</param>
		private void ShowConfirmAlertIfRequired(ImmutableCardModel material, double beforeSkillRate, double beforeComboSkillRate)
		{
			//NOTE: 素材選択時に変化した値をチェック
			var checkedList = new List<PowerUpMaterialStatus>();
			// Each matched status adds one message line ending in a line break.
			var message = string.Empty;

			var afterSkillRate = mPowerUpCheck.CalculatePrimarySkillLevelUpRate(mPowerUpTargetCard, mCurrentMaterialList);
			var afterComboSkillRate = mPowerUpCheck.CalculateSecondarySkillLevelUpRate(mPowerUpTargetCard, mCurrentMaterialList);
			// Statuses found by comparing the skill rates before and after the add.
			checkedList = PowerUpValidator.GetPowerUpMaterialStatusWhenChecked(mPowerUpTargetCard, material, beforeSkillRate, beforeComboSkillRate, afterSkillRate, afterComboSkillRate);

			var plusHP = mPowerUpCheck.CalculateHPPlus(material);
			var plusATK = mPowerUpCheck.CalculateATKPlus(material);
			// Totals over the whole list, including the new card, set against how much the target
			// can still take.
			var afterPlusHP = mPowerUpCheck.CalculateHPPlus(mCurrentMaterialList);
			var afterPlusATK = mPowerUpCheck.CalculateATKPlus(mCurrentMaterialList);
			var afterAvailablePlusHP = mPowerUpCheck.CalculateAvailableHPPlus(mPowerUpTargetCard, mCurrentMaterialList);
			var afterAvailablePlusATK = mPowerUpCheck.CalculateAvailableATKPlus(mPowerUpTargetCard, mCurrentMaterialList);
			// Union merges the plus-related statuses and drops any duplicates.
			checkedList = checkedList.Union(PowerUpValidator.GetPowerUpMaterialStatusWhenCheckedPlus(mPowerUpTargetCard, material, plusHP, plusATK, afterPlusHP, afterPlusATK)).ToList();

			foreach (var status in checkedList)
			{
				switch (status)
				{
					case PowerUpMaterialStatus.ALERT_MAX_SKILL_RATE:
						message += AlertDefinition.ToMessage(AlertDefinition.Message.CONFIRM_POWER_UP_MAX_PRIMARY_SKILL_RATE) + @"
";
						break;
					case PowerUpMaterialStatus.ALERT_MAX_COMBO_SKILL_RATE:
						message += AlertDefinition.ToMessage(AlertDefinition.Message.CONFIRM_POWER_UP_MAX_SECONDARY_SKILL_RATE) + @"
";
						break;
					case PowerUpMaterialStatus.ALERT_MAX_SKILL:
						message += AlertDefinition.ToMessage(AlertDefinition.Message.CONFIRM_POWER_UP_MAX_PRIMARY_SKILL) + @"
";
						break;
					case PowerUpMaterialStatus.ALERT_MAX_COMBO_SKILL:
						message += AlertDefinition.ToMessage(AlertDefinition.Message.CONFIRM_POWER_UP_MAX_SECONDARY_SKILL) + @"
";
						break;
					case PowerUpMaterialStatus.USING_DECK:
						message += string.Format(AlertDefinition.ToMessage(AlertDefinition.Message.CONFIRM_POWER_UP_USING_DECK) + @"
", mPowerUpValidator.DeckValidator.GetUsingDeckName(material));
						break;
					case PowerUpMaterialStatus.USING_HELPER:
						message += AlertDefinition.ToMessage(AlertDefinition.Message.CONFIRM_POWER_UP_USING_HELPER) + @"
";
						break;
					case PowerUpMaterialStatus.HAS_PLUS:
						message += string.Format(AlertDefinition.ToMessage(AlertDefinition.Message.CONFIRM_POWER_UP_HAS_PULS) + @"
");
						break;
					case PowerUpMaterialStatus.ALREADY_OVERFLOW_HP_PLUS:
						message += AlertDefinition.ToMessage(AlertDefinition.Message.CONFIRM_POWER_UP_ALREADY_OVERFLOW_HP_PLUS) + @"
";
						break;
					case PowerUpMaterialStatus.ALREADY_OVERFLOW_ATK_PLUS:
						message += AlertDefinition.ToMessage(AlertDefinition.Message.CONFIRM_POWER_UP_ALREADY_OVERFLOW_ATK_PLUS) + @"
";
						break;
					case PowerUpMaterialStatus.OVERFLOW_HP_PLUS:
						message += string.Format(AlertDefinition.ToMessage(AlertDefinition.Message.CONFIRM_POWER_UP_OVERFLOW_HP_PLUS) + @"
", afterPlusHP - afterAvailablePlusHP);
						break;
					case PowerUpMaterialStatus.OVERFLOW_ATK_PLUS:
						message += string.Format(AlertDefinition.ToMessage(AlertDefinition.Message.CONFIRM_POWER_UP_OVERFLOW_ATK_PLUS) + @"
", afterPlusATK - afterAvailablePlusATK);
						break;
					default:
						Debug.LogError("想定外のステータスが設定されています");
						break;
				}
			}

			//NOTE: 現在の素材リストに変化がなかったら何もしない
			if (checkedList.Count == 0)
			{
				// With no statuses, no alert is shown and the card stays selected.
				return;
			}

			//NOTE: 変化があったらアラートを表示
			AlertsFactory.CreatePowerUpStateCheck(CameraHelper.AlertLayer, message, (alert, index) =>
			{
				// Only a negative answer removes the material; any other answer keeps it.
				if (alert.IsSelectNegative)
				{
					Uncheck(material);
				}
			});

		}

		/// <summary>
		/// 素材リストから削除する
		/// </summary>
		/// <param name="card">素材リストから削除したいカードのモデル</param>
		private void Uncheck(ImmutableCardModel card)
		{
			// Removing a card that is not in the list changes nothing, but both refreshes still
			// run.
			mCurrentMaterialList.Remove(card);
			UpdateVisibleThumbnails();
			UpdateMaterials();
		}

		/// <summary>
		/// 強化の素材として無効なカードを選択した時のアラートを表示する処理
		/// </summary>
		/// <param name="reason">素材として無効になっている理由</param>
		/// <param name="card">素材として無効になっているカードのモデル</param>
		private void ShowDisableReasonAlert(CardDisableReason reason, ImmutableCardModel card)
		{
			//NOTE: 素材として無効になっている理由を元にアラートを表示させる
			DisplayObjectContainer container = CameraHelper.AlertLayer;
			switch (reason)
			{
				case CardDisableReason.MAX_LEVEL:
					AlertsFactory.CreateMaxLevelAfterPowerUp(container);
					break;

				case CardDisableReason.MAX_SELECTED:
					// 8 is the same cap that UpdateMaterials checks.
					AlertsFactory.CreateCantPowerUpForTooMany(container, 8);
					break;

				case CardDisableReason.POWERUP_TARGET:
					AlertsFactory.CreateCantPowerUpForTarget(container);
					break;

				case CardDisableReason.LEADER:
					var deckName = mPowerUpValidator.DeckValidator.GetUsingDeckNameAsLeader(card);
					AlertsFactory.CreateCantPowerUpForUsingLeaderCard(container, deckName);
					break;

				case CardDisableReason.FAVORITE:
					AlertsFactory.CreateCantPowerUpForFavoriteCard(container);
					break;

				case CardDisableReason.DECK:
					AlertsFactory.CreateCantPowerUpForDeckCreate(container);
					break;

				case CardDisableReason.PROTECTED:
					AlertsFactory.CreateCantPowerUpForProtectedMaterial(container);
					break;

				case CardDisableReason.SHORT_GOLD:
					// The shortfall is computed against the current list, which does not include
					// the card being touched.
					var shortGold = PowerUpValidator.ShortGold(mPowerUpCheck, mPowerUpTargetCard, mCurrentMaterialList);
					AlertsFactory.CreateShortGold(container, shortGold, (alert, index) =>
					{
						if (alert.IsSelectPositive)
						{
							// A positive answer jumps to the card sale screen.
							TabBarController.Select(TabContent.CARD_BOX, Content.CARD_BOX_SALE);
						}
					});
					break;

				case CardDisableReason.USELESS:
					var message = mPowerUpValidator.GetValidationUselessMessage(mPowerUpCheck, mPowerUpTargetCard, mCurrentMaterialList, card);
					//NOTE: nullだったら万が一がありえるので、ロジックエラーの文言
					if (String.IsNullOrEmpty(message))
					{
						// A fallback text, so the alert never shows an empty message.
						message = "ロジックエラーです。";
					}
					AlertsFactory.CreateCantPowerUpUseless(container, message);
					break;

				default:
					// Any other reason is only logged, and no alert appears.
					Debug.LogError("Invalid disable reason? Check your logic.\n" + reason);
					break;
			}
		}
	}
}
