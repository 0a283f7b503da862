/*
 * Runs the card power-up screen. On each appear it drops protected cards from the chosen
 * materials, loads a SWF bundle and fetches a power-up check from the server once. It then builds
 * a top view whose gold, EXP, level, skill and stat figures are all computed by that check from
 * the target card and the current material list. Materials are picked in a pushed card-box
 * controller that hands back a new list through a callback. Executing sends the same computed
 * values to the power-up API; on success it updates the deck validator and user data, plays an
 * animation and shows a modal detail of the upgraded card. After that it returns to the top view
 * with the upgraded card as the new target, or pops.
 */
using BraleZo.ReversiD.AssetBundles;
namespace BraleZo.ReversiD.Main.Controllers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using BraleZo.ReversiD.Alerts;
    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.Main.Helpers;
    using BraleZo.ReversiD.Main.Models;
    using BraleZo.ReversiD.Main.Views.CardBox;
    using BraleZo.ReversiD.Models;
    using BraleZo.ReversiD.Utils;

    using UnityEngine;

    public class PowerUpViewController : AppViewController
    {
        /// <summary>
        /// Card being powered up. BackTop replaces it with the server's upgraded card, so the
        /// screen can continue with the new card after a power-up.
        /// </summary>
        private MutableCardModel mPowerUpTargetCard;
        /// <summary>
        /// Materials chosen for the power-up. The list is replaced wholesale by the picker
        /// callback, CheckMaterialList and BackTop, and trimmed in place when a card is sold or
        /// protected from the detail screen.
        /// </summary>
        private List<ImmutableCardModel> mCurrentMaterialList;
        /// <summary>
        /// Server-side power-up check used for every displayed and sent figure. It is null until
        /// fetched, and once set it is reused on later appears.
        /// </summary>
        private ImmutablePowerUpCheckModel mPowerUpCheck;
        /// <summary>
        /// Result of the last successful power-up. It is set in OnPowerUpSuccess, read by the
        /// animation and result detail, and cleared in BackTop.
        /// </summary>
        private ImmutablePowerUpResultModel mResult;
        private PowerUpValidator mPowerUpValidator;

        /// <summary>
        /// 強化 合成
        /// </summary>
        /// <param name="container">ViewController を描画するコンテナ</param>
        /// <param name="card">強化対象のカード</param>
        public PowerUpViewController (pumpkin.display.DisplayObjectContainer container, PowerUpValidator powerUpValidator, MutableCardModel card) : base(container)
        {
            this.Content = Content.CARD_BOX_POWER_UP;

            this.Title = "強化 合成";
            this.mPowerUpValidator = powerUpValidator;

            this.mPowerUpTargetCard = card;
            // Starts with no materials; the picker fills the list later.
            this.mCurrentMaterialList = new List<ImmutableCardModel>();
        }

        public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // Runs before the views are rebuilt, so cards that became protected since the list was
            // last set are dropped before any figure is recomputed.
            this.CheckMaterialList();
            this.StartAppearTask();
        }

        public override void Disappear (bool animated)
        {
            // Views are torn down here and rebuilt by the appear task on the next Appear.
            this.RemoveAllViews();
            base.Disappear(animated);
        }

        public override void Destroy ()
        {
            // The power-up material cache entry is cleared only on Destroy; Disappear leaves it
            // alone.
            BraleZo.ReversiD.Caches.CardBoxStateCache.Unset(BraleZo.ReversiD.Caches.CardBoxCacheKey.POWER_UP_MATERIAL);
            this.RemoveAllViews();
            base.Destroy();
        }


        #region Appear Task

        private void StartAppearTask ()
        {
            // The scene stays locked until the serial routine's last step, or the check API's
            // error callback, unlocks it.
            MainScene.Instance.Lock(true);

            // The steps run in order because AddTopView calls UpdateTopView, which needs
            // mPowerUpCheck to be set by the second step.
            this.mAppearTask = Routine.Serial(
                this.LoadSwfBundles(
                    LinkageSWF.CARD_TRIBE_CELL
                ),
                this.RetrievePowerUpCheck(),
                Routine.Func(() => {
                    MainScene.Instance.Unlock();
                    this.AddTopView();
                })
            );
            UnityUtils.StartCoroutine(this.mAppearTask);
        }

        private IEnumerator RetrievePowerUpCheck ()
        {
            // The check is fetched only once per controller; returning from the material picker
            // skips the request.
            if (this.mPowerUpCheck != null) {
                yield break;
            }

            var api = new CardBoxPowerUpCheckAPI(UserManager.Instance.Session);

            api.RegisterCallback(
                (sender, check) => {
                    this.mPowerUpCheck = check;
                },
                (sender, apiError) => {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(
                        CameraHelper.AlertLayer,
                        apiError,
                        (alert, index) =>
                        {
                            NavigationController.PopViewController();
                        },
                        "閉じる"
                    );
                }
            );
            // The check request uses the card's Id, while ExecPowerUp sends the UqId.
            api.Send(this.mPowerUpTargetCard.Id);
            // Yields each frame until the success callback sets the field. On an API error the
            // field stays null, so the loop keeps waiting while the alert's close button pops this
            // controller.
            while (this.mPowerUpCheck == null) {
                yield return null;
            }
        }

        #endregion


        #region TopView

        PowerUpTopView mTopView_mc;
        private void AddTopView ()
        {
            this.RemoveAllViews();

            // Wires the top view's callbacks: a card tap or long touch, the material picker button
            // with a state type, and the execute button.
            this.mTopView_mc = new PowerUpTopView(
                this.mPowerUpTargetCard,
                (card, isLongTouch) => {
                    this.SelectCard(card, isLongTouch);
                },
                (cardBoxStateType) => {
                    this.PushMaterialsViewController(cardBoxStateType);
                },
                () => {
                    this.ExecPowerUp();
                }
            );
            // UpdateTopView also adds the view to the display list, so the new view is not shown
            // without this call.
            this.UpdateTopView();
        }

        private void RemoveTopView ()
        {
            if (this.mTopView_mc != null) {
                // The view is destroyed before it is detached, and the field is nulled so a repeat
                // call does nothing.
                this.mTopView_mc.Destroy();
                this.mView_mc.removeChild(this.mTopView_mc);
                this.mTopView_mc = null;
            }
        }

        private void SelectCard(ImmutableCardModel card, bool isLongTouch)
        {
            // A long touch opens the detail. A tap on the target card pops the screen, and a tap
            // on any other card opens the picker in NORMAL state.
            if (isLongTouch) {
                this.PresentCardDetail(card);
                return;
            }
            // タップ
            if (this.mPowerUpTargetCard.UqId == card.UqId) {
                NavigationController.PopViewController();
            }
            else {
                this.PushMaterialsViewController(CardBoxStateType.NORMAL);
            }
        }

        private void PresentCardDetail (ImmutableCardModel card)
        {
            // The card is passed with an as cast, so a card that is not a MutableCardModel reaches
            // the detail as null.
            this.PresentNavigatablePosessionCardDetail(
                card as MutableCardModel,
                null,
                true,
                this.mPowerUpValidator.DeckValidator,
                (toContent, targetCard) => {
                    // 合成/進化に遷移後カードから戻ってきたら、何もせず合成/進化画面に戻る
                },
                (saledCard) => {
                    // A non-null card means it was sold. A null card means nothing was sold, but
                    // the detail may have changed the card, for example by protecting it.
                    if (saledCard != null) {
                        this.mPowerUpValidator.DeckValidator.RemoveCardByUqId(saledCard.UqId);
                        // 売却したので、カード詳細画面を閉じる
                        if (saledCard == this.mPowerUpTargetCard) {
                            // The target itself was sold, so nothing is left to power up.
                            NavigationController.PopViewController();
                        }
                        else {
                            this.mCurrentMaterialList.Remove(saledCard);
                            this.UpdateTopView();
                        }
                    }
                    else {
                        // Refreshes the base thumbnail, and drops the card from the materials only
                        // when it is in the list and now protected.
                        this.mTopView_mc.ReloadBaseCardThumb();
                        if (this.mCurrentMaterialList.Contains(card) && card.IsProtect) {
                            this.mCurrentMaterialList.Remove(card);
                        }
                        this.UpdateTopView();
                    }
                }
            );
        }

        private void UpdateTopView ()
        {
            // Gold depends only on the target and the number of materials. Every other figure
            // takes the full list, so it can vary with each material.
            long needGold = this.mPowerUpCheck.CalculateNeedGold(this.mPowerUpTargetCard, this.mCurrentMaterialList.Count);
            long actualObtainEXPAfter = this.mPowerUpCheck.CalculateActualObtainEXPAfter(this.mPowerUpTargetCard, this.mCurrentMaterialList);
            float expProgressAfter = this.mPowerUpCheck.CalculateEXPProgressAfter(this.mPowerUpTargetCard, this.mCurrentMaterialList);
            int atainLevelAfter = this.mPowerUpCheck.CalculateAtainLevelAfter(this.mPowerUpTargetCard, this.mCurrentMaterialList);
            long nextLevelEXPAfter = this.mPowerUpCheck.CalculateNextLevelEXPAfter(this.mPowerUpTargetCard, this.mCurrentMaterialList);
            double primarySkillLevelUpRate = this.mPowerUpCheck.CalculatePrimarySkillLevelUpRate(this.mPowerUpTargetCard, this.mCurrentMaterialList);
            double secondarySkillLevelUpRate = this.mPowerUpCheck.CalculateSecondarySkillLevelUpRate(this.mPowerUpTargetCard, this.mCurrentMaterialList);
            int atariableHPPlus = this.mPowerUpCheck.CalculateAvailableHPPlus(this.mPowerUpTargetCard, this.mCurrentMaterialList);
            int atariableATKPlus = this.mPowerUpCheck.CalculateAvailableATKPlus(this.mPowerUpTargetCard, this.mCurrentMaterialList);

            this.mTopView_mc.Update(needGold, actualObtainEXPAfter, expProgressAfter, atainLevelAfter, nextLevelEXPAfter, primarySkillLevelUpRate, secondarySkillLevelUpRate, atariableHPPlus, atariableATKPlus, this.mCurrentMaterialList);

            // The view is attached here rather than in AddTopView, so every refresh goes through
            // this call.
            this.mView_mc.addChild(this.mTopView_mc);
        }
        #endregion


        #region AnimationView

        PowerUpAnimationView mAnimationView_mc;
        private void AddAnimationView ()
        {
            this.RemoveAllViews();
            // Hides the bars for the full-screen animation; AddAfterCardDetailView shows the tab
            // bar again.
            NavigationController.NavigationBar.Hidden = true;
            if (this.TabBarController != null) {
                this.TabBarController.TabBar.Hidden = true;
            }

            // Built from the pre-upgrade target, the consumed materials and the server result.
            // This is why the material list is only reset later, in BackTop.
            this.mAnimationView_mc = new PowerUpAnimationView(this.mPowerUpTargetCard, this.mCurrentMaterialList, this.mResult);
            this.mView_mc.addChild(this.mAnimationView_mc);
            // When the animation finishes, the flow moves on to the result detail.
            this.mAnimationView_mc.StartAnimation(
                (sender) => {
                    this.AddAfterCardDetailView();
                }
            );
        }

        private void RemoveAnimationView ()
        {
            if (this.mAnimationView_mc != null) {
                this.mAnimationView_mc.Destroy();
                this.mView_mc.removeChild(this.mAnimationView_mc);
                this.mAnimationView_mc = null;
            }
        }

        private void AddAfterCardDetailView ()
        {
            this.RemoveAllViews();
            MainScene.Instance.Unlock();

            if (this.TabBarController != null) {
                this.TabBarController.TabBar.Hidden = false;
            }

            // For example, the title becomes "強化 合成結果".
            this.NavigationController.NavigationBar.Title = this.Title + "結果";

            this.PresentCardDetailAfterPowerUp();
        }

        #endregion


        private void RemoveAllViews ()
        {
            this.RemoveTopView();
            this.RemoveAnimationView();
        }

        private void PushMaterialsViewController(CardBoxStateType cardBoxStateType)
        {
            // Only the top view is removed; Appear rebuilds it after the picker pops.
            this.RemoveTopView();
            // The picker gets a copy, so its edits do not touch the current list until the
            // callback assigns the new one.
            var currentMaterialList = new List<ImmutableCardModel>(this.mCurrentMaterialList);
            var viewController = new PowerUpMaterialCardBoxViewController(
                this.mContainer_mc,
                cardBoxStateType,
                this.mPowerUpValidator,
                this.mPowerUpCheck,
                this.mPowerUpTargetCard,
                currentMaterialList,
                (newMaterialList) => {
                    // Assigns the new list before popping, so the Appear that follows filters and
                    // displays it.
                    this.mCurrentMaterialList = newMaterialList;
                    NavigationController.PopViewController();
                }
            );
            NavigationController.PushViewController(viewController, Content.UNKNOWN);
        }

        private void CheckMaterialList()
        {
            // Keeps the order of the unprotected materials and drops every protected one.
            var newMaterials = new List<ImmutableCardModel>();
            this.mCurrentMaterialList.ForEach(
                material =>
                {
                    if (!material.IsProtect)
                        newMaterials.Add(material);
                }
            );
            this.mCurrentMaterialList = newMaterials;
        }
        
        private void ExecPowerUp(bool force = false)
        {
            // APIリクエスト
            if (!force && this.mPowerUpCheck.ContainARankNormalCards(this.mCurrentMaterialList))
            {
                AlertsFactory.CreatePowerUpARankNormalCards(
                    CameraHelper.AlertLayer,
                    (sender, index) =>
                    {
                        if (sender.IsSelectPositive)
                        {
                            this.ExecPowerUp(true);
                        }
                    });
                return;
            }

            // Locks input and disconnects PvP for the request; OnPowerUpError or BackTop
            // reconnects it.
            MainScene.Instance.Lock(true);
            this.DisconnectPvP();

            var api = new CardBoxPowerUpAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (sender, result) =>
                {
                    this.OnPowerUpSuccess(result);
                },
                (sender, apiError) =>
                {
                    this.OnPowerUpError(apiError);
                }
            );

            // Uses the same check and list as the top view. The EXP sent comes from
            // CalculateObtainEXPAfter, not the Actual variant that is displayed.
            long useGold = this.mPowerUpCheck.CalculateNeedGold(this.mPowerUpTargetCard, this.mCurrentMaterialList.Count);
            long obtainEXPAfter = this.mPowerUpCheck.CalculateObtainEXPAfter(this.mPowerUpTargetCard, this.mCurrentMaterialList);
            double primarySkillLevelUpRate = this.mPowerUpCheck.CalculatePrimarySkillLevelUpRate(this.mPowerUpTargetCard, this.mCurrentMaterialList);
            double secondarySkillLevelUpRate = this.mPowerUpCheck.CalculateSecondarySkillLevelUpRate(this.mPowerUpTargetCard, this.mCurrentMaterialList);
            int toPlusHP = this.mPowerUpCheck.CalculateAvailableHPPlus(this.mPowerUpTargetCard, this.mCurrentMaterialList);
            int toPlusATK = this.mPowerUpCheck.CalculateAvailableATKPlus(this.mPowerUpTargetCard, this.mCurrentMaterialList);
            api.Send(this.mPowerUpTargetCard.UqId, this.mCurrentMaterialList, useGold, obtainEXPAfter, primarySkillLevelUpRate, secondarySkillLevelUpRate, toPlusHP, toPlusATK);
        }
        
        private void OnPowerUpSuccess(ImmutablePowerUpResultModel result)
        {
            // The deck validator gets the upgraded card and loses every consumed material, so
            // later existence checks in BackTop see the new state.
            this.mResult = result;
            this.mPowerUpValidator.DeckValidator.ReplaceCard(this.mResult.CardAfter);
            foreach (var material in this.mCurrentMaterialList) {
                this.mPowerUpValidator.DeckValidator.RemoveCardByUqId(material.UqId);
            }

            UserManager.Instance.UpdatePowerUpResult(this.mResult);

            List<string> charaIds = new List<string>();
            charaIds.Add(this.mPowerUpTargetCard.Id);
            // Preloads the target's character assets, using the "Main" variant on tablets and
            // "512" otherwise. Only after that does it unlock and start the animation.
            var procs = Routine2.Serial(
                AssetBundleUtils.PreloadCharas(charaIds, UnityUtils.IsTablet ? "Main" : "512", true),
                Routine2.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    this.AddAnimationView();
                })
            );
            UnityUtils.StartCoroutine(procs);
        }

        private void OnPowerUpError(APIError apiError)
        {
            // Reconnects PvP and unlocks before the alert; closing the alert pops the screen.
            this.ConnectPvP();
            MainScene.Instance.Unlock();
            AlertsFactory.CreateAPIError(
                CameraHelper.AlertLayer,
                apiError,
                (alert, index) =>
                {
                    NavigationController.PopViewController();
                },
                "閉じる"
            );
        }

        #region CardDetailView

        /// <summary>
        /// カード詳細画面で 完了 を実行 (ex:強化後カードからカード図鑑に遷移)次の処理に移行
        /// </summary>
        private void PresentCardDetailAfterPowerUp()
        {
            // Evaluated once. When true, closing the detail skips all navigation and sale
            // handling, and the detail gets no deck validator.
            var hasLiliaNavReward =
                this.mResult?.LiliaReward != null;


            // Shown on the modal layer with both the pre-upgrade card and the upgraded card, so
            // the detail can compare them.
            var cardDetailViewController = new PosessionCardDetailViewController(
                CameraHelper.ModalLayer,
                this.mPowerUpTargetCard,
                this.mResult.CardAfter,
                (sender) =>
                {
                    if (hasLiliaNavReward)
                    {
                        this.DestroyCardDetailViewController(sender);
                        this.FinishPowerUp();
                        return;
                    }

                    var toContent = sender.WantsNavigateContentWhenClosed;
                    var targetCard = sender.WantsNavigateCardWhenClosed;
                    var saledCard = sender.SaledCard;


                    this.DestroyCardDetailViewController(sender);

                    // Jumps to the power-up or evolution tab for the chosen card. This path does
                    // not call FinishPowerUp.
                    if (toContent == Content.CARD_BOX_POWER_UP_TOP || toContent == Content.CARD_BOX_EVOLUTION_TOP)
                    {
                        var nextOpts = new NavigationOptions();
                        nextOpts.CardUqId = targetCard.UqId;
                        MainSceneHelper.SelectTab(TabContent.CARD_BOX, toContent, nextOpts);
                    }
                    else if (saledCard != null)
                    {
                        // カード詳細から売却した時
                        this.mPowerUpValidator.DeckValidator.RemoveCardByUqId(saledCard.UqId);
                        // The sale is applied to the validator first, so BackTop pops if the
                        // upgraded card was the one sold.
                        this.FinishPowerUp();
                    }
                    else
                    {
                        this.FinishPowerUp();
                    }
                }
            );

            if (!hasLiliaNavReward)
                cardDetailViewController.SetDeckValidator(this.mPowerUpValidator.DeckValidator);

            cardDetailViewController.Appear(true);
        }

        private void FinishPowerUp()
        {
            // With a reward, the panel is shown in its completed status, and its close callback
            // runs BackTop instead of running it directly.
            if (this.mResult?.LiliaReward != null)
            {
                var ProcLiliaNav = LiliaNavMainPanelViewController.Create(
                    CameraHelper.ModalLayer,
                    () =>
                    {
                        this.BackTop();
                    },
                    0.1f
                );
                ProcLiliaNav.ShowWhenCompletedStatus(this.mResult.LiliaReward);
                return;
            }
            
            this.BackTop();
        }

        #endregion
        
        /// <summary>
        /// Resets the screen for another round: PvP is reconnected, the materials are cleared, the
        /// upgraded card becomes the target and the result is discarded.
        /// </summary>
        private void BackTop()
        {
            this.ConnectPvP();
            this.mCurrentMaterialList = new List<ImmutableCardModel>();
            this.mPowerUpTargetCard = this.mResult.CardAfter;
            this.mResult = null;

            // Pops when the upgraded card is no longer in the deck validator, for example after it
            // was sold from the result detail.
            if (!this.mPowerUpValidator.DeckValidator.ExistCard(this.mPowerUpTargetCard.UqId))
            {
                this.NavigationController.PopViewController();
                return;
            }

            // Any reason other than NONE pops. Otherwise the top view is rebuilt with the existing
            // mPowerUpCheck.
            var ReasonCannotPowerUp = PowerUpValidator.GetPowerUpDisableReason(this.mPowerUpTargetCard);
            if (ReasonCannotPowerUp != CardDisableReason.NONE)
                this.NavigationController.PopViewController();
            else
                this.AddTopView();
        }
    }
}
