/*
 * Drives the card-box screen for picking power-up materials for one target card. Taps on
 * thumbnails add or remove cards in a shared materials list, which holds at most 8 cards. After
 * every change, the controller recomputes the gold, EXP, level and skill-rate preview from
 * mPowerUpCheck and refreshes the visible thumbnails' disabled and checked state. The view's
 * confirm button hands the same list back through the completion callback. Adding a card can raise
 * a confirm alert that undoes the choice when the player declines.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Audio;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using Loader = pumpkin.swf.Loader;
using io = System.IO;

namespace BraleZo.ReversiD.Main.Controllers.CardBox {
  public class PowerUpMaterialsViewController : CardBoxViewController {
    private ImmutablePowerUpCheckModel mPowerUpCheck;
    private MutableCardModel mPowerUpCard;
    /// <summary>
    /// Holds the caller's own list, not a copy: Check, Uncheck and ClearAll change it in place, and
    /// the completion callback receives this same object.
    /// </summary>
    private List<ImmutableCardModel> mMaterials;
    private Action<List<ImmutableCardModel>> mCompleteCallback;
    /// <summary>
    /// Created in CreateCardBoxView; UpdateMaterials and the thumbnail refreshes use it, so they
    /// need it to exist first.
    /// </summary>
    private PowerUpMaterialsView mMaterialsView_mc;

    public PowerUpMaterialsViewController(DisplayObjectContainer container, ImmutablePowerUpCheckModel powerUpCheck, MutableCardModel powerUpCard, MutableCardDeckListModel deckList, List<ImmutableCardModel> materials, Action<List<ImmutableCardModel>> completeCallback)
      : base(container, deckList) {
      Content = Content.CARD_BOX_POWER_UP_MATERIALS;
      Title = "強化 駒選択";

      mPowerUpCheck = powerUpCheck;
      mPowerUpCard = powerUpCard;
      mMaterials = materials;
      mCompleteCallback = completeCallback;
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN) {
      base.Appear(animated, destinationContent);
    }

    public override void Disappear(bool animated) {
      base.Disappear(animated);
    }

    public override void Destroy() {
      base.Destroy();
    }

    /// <summary>
    /// A long touch always opens the detail view. Otherwise an unchecked, disabled card shows why
    /// it is disabled, an unchecked enabled card is added, and a checked card is removed even if it
    /// now has a disable reason.
    /// </summary>
    public override void DelegateSelectCard(CardBoxView sender, int index, CardThumbnail thumb) {
      if (thumb.IsLongTouch) {
        PresentCardDetail(thumb);
      } else {
        if (thumb.Checked == false) {
          if (thumb.DisableReason != CardDisableReason.NONE) {
            ShowDisableReason(thumb.DisableReason);
          } else {
            Check(thumb.Card);
          }
        } else {
          Uncheck(thumb.Card);
        }
      }
    }

    /// <summary>
    /// Gives each thumbnail the same state refresh as UpdateVisibleThumbnails when the view reports
    /// it appearing.
    /// </summary>
    public void DelegateAppearCards(CardBoxView sender, int index, CardThumbnail thumb) {
      UpdateThumbnail(thumb);
    }

    /* ---------------------------
     * protected function
     * ***************************/

    protected override CardBoxView CreateCardBoxView() {
      // The 8 here is the selection limit, and it matches the count shown by the MAX_SELECTED
      // alert. The three delegates handle, in order: confirm, which returns mMaterials to the
      // caller; clear all; and opening the target card's detail.
      mMaterialsView_mc = new PowerUpMaterialsView(8, mPowerUpCard, delegate() {
        mCompleteCallback(mMaterials);
      }, delegate() {
        ClearAll();
      }, delegate() {
        PresentModalCardDetailView(mPowerUpCard, true, delegate {
          /* モーダルから戻ってきたら、情報欄のカードの情報を更新 */
          mMaterialsView_mc.ReloadPowerUpCard();
        });
      });
      // The field is assigned on the line above, so the first status preview can be drawn into the
      // view here.
      UpdateMaterials();

      return mMaterialsView_mc;
    }

    /* ---------------------------
     * private function
     * ***************************/

    private void ClearAll() {
      mMaterials.Clear();
      UpdateVisibleThumbnails();
      UpdateMaterials();
    }

    /// <summary>
    /// Builds the whole preview again from the current list every time, so nothing carries over
    /// from one call to the next. Gold depends only on the number of materials; the EXP, level and
    /// skill-rate values depend on which cards are chosen.
    /// </summary>
    private void UpdateMaterials() {
      long needGold = mPowerUpCheck.CalculateNeedGold(mPowerUpCard, mMaterials.Count);
      long actualObtainEXP = mPowerUpCheck.CalculateActualObtainEXPAfter(mPowerUpCard, mMaterials);
      float exp = mPowerUpCheck.CalculateEXPProgressAfter(mPowerUpCard, mMaterials);
      int level = mPowerUpCheck.CalculateAtainLevelAfter(mPowerUpCard, mMaterials);
      long nextLevelEXP = mPowerUpCheck.CalculateNextLevelEXPAfter(mPowerUpCard, mMaterials);
      double primarySkillLevelUpRate = mPowerUpCheck.CalculatePrimarySkillLevelUpRate(mPowerUpCard, mMaterials);
      double secondarySkillLevelUpRate = mPowerUpCheck.CalculateSecondarySkillLevelUpRate(mPowerUpCard, mMaterials);
      bool isShortGold = PowerUpValidation.IsShortGold(mPowerUpCheck, mPowerUpCard, mMaterials);

      mMaterialsView_mc.UpdateStatus(mMaterials.Count, isShortGold, needGold, actualObtainEXP, exp, level, nextLevelEXP,
        primarySkillLevelUpRate, secondarySkillLevelUpRate);
    }

    /* カード詳細
     * thumb: thumb */
    private void PresentCardDetail(CardThumbnail thumb) {
      // When the modal closes, a card that was protected while open and is still selected gets
      // dropped from the materials. Both its thumbnail and the other visible thumbnails are then
      // redrawn.
      PresentModalCardDetailView(thumb.Card as MutableCardModel, true, delegate() {
        if (thumb.Card.IsProtect && thumb.Checked) {
          Debug.LogWarning("Cannot use material for protected.");
          thumb.Checked = false;
          Uncheck(thumb.Card);
          UpdateMaterials();
        }
        mMaterialsView_mc.ReloadVisibleThumbnailAtIndex(thumb.Index);
        UpdateVisibleThumbnails();
      });
    }

    /* 選択したとき */
    private void Check(ImmutableCardModel newMaterial) {
      // Both skill rates are captured before the card is added, so CheckMaterialStatus can compare
      // them with the rates afterwards.
      double beforeSkillRate = mPowerUpCheck.CalculatePrimarySkillLevelUpRate(mPowerUpCard, mMaterials);
      double beforeComboSkillRate = mPowerUpCheck.CalculateSecondarySkillLevelUpRate(mPowerUpCard, mMaterials);

      // The card is added before any warning appears, so it stays selected unless the player
      // declines the confirm alert.
      mMaterials.Add(newMaterial);

      UpdateVisibleThumbnails();
      UpdateMaterials();

      /* 素材の強化的なアラート, マテカメラレイヤーが必要 */
      CheckMaterialStatus(newMaterial, beforeSkillRate, beforeComboSkillRate);
    }

    /* 素材使用状態チェック */
    private void CheckMaterialStatus(ImmutableCardModel material, double beforeSkillRate, double beforeComboSkillRate) {
      /* 強化したときの情報, チェック前と比べてどうかの情報として使う */
      double afterSkillRate = mPowerUpCheck.CalculatePrimarySkillLevelUpRate(mPowerUpCard, mMaterials);
      // Each status below maps to one confirm message. Any other status raises no alert and keeps
      // the card.
      double afterComboSkillRate = mPowerUpCheck.CalculateSecondarySkillLevelUpRate(mPowerUpCard, mMaterials);

      /* アラート情報取得 */
      PowerUpMaterialStatus status = PowerUpValidation.ValidateMaterialWhenChecked(mPowerUpCard, material,
        beforeSkillRate, beforeComboSkillRate, afterSkillRate, afterComboSkillRate);

      switch(status) {
      case PowerUpMaterialStatus.ALERT_MAX_SKILL_RATE:
        ConfirmMaterialAlertWhenChecked(material, AlertDefinition.Message.CONFIRM_POWER_UP_MAX_PRIMARY_SKILL_RATE);
        break;
      case PowerUpMaterialStatus.ALERT_MAX_COMBO_SKILL_RATE:
        ConfirmMaterialAlertWhenChecked(material, AlertDefinition.Message.CONFIRM_POWER_UP_MAX_SECONDARY_SKILL_RATE);
        break;
      case PowerUpMaterialStatus.ALERT_MAX_ALL_SKILL_RATE:
        ConfirmMaterialAlertWhenChecked(material, AlertDefinition.Message.CONFIRM_POWER_UP_MAX_ALL_SKILL_RATE);
        break;
      case PowerUpMaterialStatus.ALERT_MAX_SKILL:
        ConfirmMaterialAlertWhenChecked(material, AlertDefinition.Message.CONFIRM_POWER_UP_MAX_PRIMARY_SKILL);
        break;
      case PowerUpMaterialStatus.ALERT_MAX_COMBO_SKILL:
        ConfirmMaterialAlertWhenChecked(material, AlertDefinition.Message.CONFIRM_POWER_UP_MAX_SECONDARY_SKILL);
        break;
      case PowerUpMaterialStatus.ALERT_MAX_ALL_SKILL:
        ConfirmMaterialAlertWhenChecked(material, AlertDefinition.Message.CONFIRM_POWER_UP_MAX_ALL_SKILL);
        break;
      default:
        Debug.LogError("OK as material.\n");
        break;
      }
    }

    /* 選択後,アラートを出したとき */
    private void ConfirmMaterialAlertWhenChecked(ImmutableCardModel card, AlertDefinition.Message message) {
      // Only a negative answer undoes the selection. A positive answer leaves the card in
      // mMaterials.
      AlertsFactory.CreateConfirmPowerUpMaterial(
        CameraHelper.AlertLayer,
        message,
        delegate (IAlert alert, int index) {
          if (alert.IsSelectNegative) {
            Uncheck(card);
          }
        }
      );
    }

    /* 選択 解除時 */
    private void Uncheck(ImmutableCardModel card) {
      // Removing the card reverses Check; refreshing afterwards may re-enable thumbnails that were
      // blocked while the list was full.
      mMaterials.Remove(card);
      UpdateVisibleThumbnails();
      UpdateMaterials();
    }

    /// <summary>
    /// Only the thumbnails currently on screen are refreshed here; others get the same refresh
    /// through DelegateAppearCards when they appear.
    /// </summary>
    private void UpdateVisibleThumbnails() {
      foreach (var thumb in mMaterialsView_mc.VisibleThumbnails) {
        UpdateThumbnail(thumb);
      }
    }

    /* サムネイルの情報を更新する
     * thumb: サムネイル */
    private void UpdateThumbnail(CardThumbnail thumb) {
      // The reason is checked against the current list and current skill rates, so a card can
      // change between enabled and disabled whenever the selection changes.
      thumb.DisableReason = PowerUpValidation.ValidateMaterials(mPowerUpCheck, mPowerUpCard, mMaterials, thumb.Card,
        mPowerUpCheck.CalculatePrimarySkillLevelUpRate(mPowerUpCard, mMaterials),
        mPowerUpCheck.CalculateSecondarySkillLevelUpRate(mPowerUpCard, mMaterials));
      thumb.Checked = mMaterials.Contains(thumb.Card);
    }

    /* 選択不可の理由のアラート出力 */
    private void ShowDisableReason(CardDisableReason reason) {
      DisplayObjectContainer layer = CameraHelper.AlertLayer;

      switch(reason) {
      case CardDisableReason.MAX_LEVEL:
        AlertsFactory.CreateMaxLevelAfterPowerUp(layer);
        break;
      case CardDisableReason.MAX_SELECTED:
        AlertsFactory.CreateCantPowerUpForTooMany(layer, 8);
        break;
      case CardDisableReason.POWERUP_TARGET:
        AlertsFactory.CreateCantPowerUpForTarget(layer);
        break;
      case CardDisableReason.BUSY:
        AlertsFactory.CreateCantPowerUpForBusy(layer);
        break;
      case CardDisableReason.PROTECTED:
        AlertsFactory.CreateCantPowerUpForProtectedMaterial(layer);
        break;
      // The alert shows the shortfall for the current selection. A positive answer moves to the
      // sale screen in the card-box tab.
      case CardDisableReason.SHORT_GOLD:
        long needGold = PowerUpValidation.ShortGold(mPowerUpCheck, mPowerUpCard, mMaterials);
        AlertsFactory.CreateShortGold(layer, needGold, delegate(IAlert alert, int index) {
          if (alert.IsSelectPositive) {
            TabBarController.Select(TabContent.CARD_BOX, Content.CARD_BOX_SALE);
          }
        });
        break;
      case CardDisableReason.MISMATCH_SKILL:
        AlertsFactory.CreateCantPowerUpSkill(layer);
        break;
      case CardDisableReason.MAX_SKILL_RATE:
        AlertsFactory.CreateCantPowerUpMaxSkillRate(layer);
        break;
      default:
        Debug.LogError("Invalid disable reason? Check your logic.");
        break;
      }
    }
  }
}
