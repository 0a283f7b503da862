/*
 * Serves as the shared base for screen controllers. It owns one view container, links to the
 * navigation and tab bar controllers, tracks which SWF and UGUI asset bundles it loaded, and shows
 * modal flows such as card details, web views, purchase, item use and battle-eligibility alerts.
 * The constructor builds the view at once. Appear and Disappear toggle visibility and set or clear
 * the navigation options and destination content. Destroy tears all of it down in order. The
 * coroutine helpers (CheckAssetLastModified, CheckLoginBonus, CheckNews, the bundle loaders) are
 * meant to be chained by subclasses and block by polling a local flag until their callback clears
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class AppViewController
    {
        public const float UNLOCK_DELAY_TIME = 500.0f;

        // -----------------------------------------------

        private bool mLoadedBundles = false;
        /// <summary>
        /// Bundle names passed to LinkageSWF. A non-null value with mLoadedBundles false means a
        /// callback-style load is in progress, so a second load is refused.
        /// </summary>
        private string[][] mSwfBundles;
        /// <summary>
        /// UGUI bundle names held so UnloadUGUIBundles can release the same set. Non-null also
        /// blocks reloading.
        /// </summary>
        private string[] mUGUIBundles;
        /// <summary>
        /// The single card detail modal this controller may show. Each Present*CardDetail destroys
        /// the previous one before replacing it.
        /// </summary>
        private CardDetailViewController mCardDetailController;
        
        // -----------------------------------------------

        protected Routine mAppearTask;
        /// <summary>
        /// Parent container that mView_mc is added to and later removed from.
        /// </summary>
        protected DisplayObjectContainer mContainer_mc;
        protected AppDisplayObjectContainer mView_mc;
        /// <summary>
        /// Bonus plate currently attached to the navigation bar, or null. Kept so it can be
        /// detached before the bar or view goes away.
        /// </summary>
        protected BonusPlateView mBonusPlateView_mc;
        /// <summary>
        /// Content the screen was asked to land on in Appear. It is reset to UNKNOWN on Disappear
        /// and Destroy.
        /// </summary>
        protected Content mDestinationContent = Content.UNKNOWN;
        /// <summary>
        /// Backing field for CurrentNavigationOptions. It stays null until first set, and the
        /// property hides that null from readers.
        /// </summary>
        private INavigationOptions mNavigationOptions = null;

        public AppViewController(DisplayObjectContainer container)
        {
            mContainer_mc = container;

            // LoadView is virtual and runs from the base constructor, so a subclass override
            // executes before the subclass constructor body and cannot rely on fields that body
            // assigns.
            LoadView();
        }
        
        public INavigationOptions CurrentNavigationOptions
        {
            get
            {
                // Readers never see null: before any assignment the shared NullOptions object is
                // returned in place of the empty field.
                if (mNavigationOptions == null)
                {
                    INavigationOptions nullOptions = NavigationOptions.NullOptions;
                    return nullOptions;
                }
                else
                {
                    return mNavigationOptions;
                }
            }
            set
            {
                // Assigning null, as Disappear and Destroy do, stores NullOptions, so the field
                // only stays null before the first assignment.
                mNavigationOptions = (value == null) ? (INavigationOptions)NavigationOptions.NullOptions : value;
            }
        }

        public bool LoadedBundles
        {
            get { return this.mLoadedBundles; }
        }

        /// <summary>
        /// Identifies which screen this controller represents. Only subclasses can set it, and it
        /// appears in error logs from ConfirmMaxBoxSlot.
        /// </summary>
        public Content Content
        {
            get; protected set;
        }

        public AppDisplayObjectContainer View
        {
            get { return this.mView_mc; }
        }

        /// <summary>
        /// Passing null detaches the navigation controller but leaves TabBarController at its
        /// previous value, because the early return skips the copy.
        /// </summary>
        public void SetUpNavigationController(AppNavigationController navController)
        {
            this.NavigationController = navController;

            if (this.NavigationController == null)
            {
                return;
            }

            // The tab bar is taken from the navigation controller, so screens without one have no
            // tab bar unless a subclass sets it.
            this.TabBarController = this.NavigationController.TabBarController;
        }

        /// <summary>
        /// Base behaviour only shows the view and records the options and destination. Overrides
        /// are expected to call this and then read CurrentNavigationOptions and
        /// mDestinationContent.
        /// </summary>
        public virtual void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            mView_mc.visible = true;

            // The detail area of the bar is hidden whenever Title is null, for example on screens
            // that leave the auto-property unset.
            if (this.HasNavigationBar)
            {
                this.NavigationController.NavigationBar.HiddenDetail = Title == null;
            }

            CurrentNavigationOptions = navigationOptions;
            mDestinationContent = destinationContent;
        }

        /// <summary>
        /// Removes the bonus plate first, while NavigationController is still set, because
        /// RemoveBonusPlateFromNavigationBar reaches the bar through it.
        /// </summary>
        public virtual void Disappear(bool animated)
        {
            RemoveBonusPlateFromNavigationBar();
            
            if (mView_mc != null)
            {
                mView_mc.visible = false;
            }

            CurrentNavigationOptions = null;
            mDestinationContent = Content.UNKNOWN;
        }

        /// <summary>
        /// Tears down in dependency order: the bonus plate and view go before the navigation links
        /// are cleared, then bundles, the appear coroutine and the card detail modal are released.
        /// </summary>
        public virtual void Destroy()
        {
            RemoveBonusPlateFromNavigationBar();
            RemoveView();

            // Cleared only after the plate removal above, which still needs the navigation bar.
            NavigationController = null;
            TabBarController = null;

            UnloadSwfBundles();
            UnloadUGUIBundles();
            StopAppearTask();
            // DestroyCardDetailViewController does not touch the field it receives, so the field
            // is cleared on the next line.
            DestroyCardDetailViewController(mCardDetailController);

            mCardDetailController = null;
            CurrentNavigationOptions = null;
            mDestinationContent = Content.UNKNOWN;
        }

        /// <summary>
        /// ナビゲーションバーに設定するタイトルを取得、または設定する。
        /// </summary>
        public virtual string Title
        {
            get; set;
        }

        /// <summary>
        /// ナビゲーションバーをもっているかどうかを取得する。
        /// </summary>
        public bool HasNavigationBar
        {
            // True only when a navigation controller is attached and it actually has a bar. Appear
            // and AddBonusPlateToNavigationBar test this before touching the bar.
            get { return this.NavigationController != null && this.NavigationController.NavigationBar != null; }
        }

        /// <summary>
        /// 管理するナビゲーションコンローラを取得する。
        /// </summary>
        public AppNavigationController NavigationController
        {
            // Set only through SetUpNavigationController, and cleared by Destroy.
            get; private set;
        }

        /// <summary>
        /// 管理するタブコントローラを取得、または設定する。
        /// </summary>
        public MainTabBarController TabBarController
        {
            get; protected set;
        }

        /// <summary>
        /// The base class has no locking; a subclass that needs Lock must override it, otherwise
        /// calls only log an error.
        /// </summary>
        public virtual void Lock(bool locked)
        {
            Debug.LogError("Should override subclass if required.\n");
        }

        /// <summary>
        /// 自分の持っているViewがAndroidのバックボタンが反応できればtrue、出来なければfalseを返却する。
        /// </summary>
        public virtual bool BackableByAndroidBackButton()
        {
            return true;
        }

        public virtual bool ProfileHeaderHidden()
        {
            return true;
        }

        public virtual bool ProfileHeaderShadowHidden()
        {
            return true;
        }

        /// <summary>
        /// The Preferred* and *Hidden methods are hooks returning this screen's defaults;
        /// subclasses override them to change the bar, header and background for their screen.
        /// </summary>
        public virtual Color PreferredNavigationBarTitleColor()
        {
            return ReversidText.COLOR_BROWN_LIGHT;
        }

        public virtual string PreferredNavigationBarSubTitle()
        {
            return null;
        }

        /// <summary>
        /// 望ましいメインシーンの背景スタイルを返す。
        /// </summary>
        /// <returns>メインシーンの背景スタイル。</returns>
        public virtual BackgroundStyle PreferredMainSceneBackgroundStyle()
        {
            return BackgroundStyle.PATTERN_BROWN;
        }

        public virtual NavigationBarStyle PreferredNavigationBarStyle()
        {
            return NavigationBarStyle.BROWN;
        }

        public virtual bool PreferredNavigationBarShadowHidden()
        {
            return false;
        }

        public virtual NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.UNKNOWN;
        }
        
        /// <summary>
        /// Shows the full-card-box alert and maps its button index to an action. Every path reports
        /// a result through addCardBoxCallback, which gets true only when buying a slot succeeds.
        /// </summary>
        public void ConfirmMaxBoxSlot(Action<bool> addCardBoxCallback, Action<int> selectAlertButtonCallback = null)
        {
            AlertsFactory.CreateMaxBoxSlot(CameraHelper.AlertLayer, UserManager.Instance.User.CurrentNormalCard, UserManager.Instance.User.CurrentReinforceCard, UserManager.Instance.User.MaxBoxSlot, (sender, index) =>
            {
                switch (index)
                {
                    // Index 2 switches to the card box sale screen. Since no slot was added, the
                    // callback receives false.
                    case 2: // なかま売却
                        if (TabBarController != null)
                        {
                            TabBarController.Select(TabContent.CARD_BOX, Content.CARD_BOX_SALE);
                        }
                        else
                        {
                            Debug.LogError("TabBarController is null. Check logic in " + this.Content);
                        }

                        addCardBoxCallback(false);
                        break;

                    // Index 1 switches to the card box power-up screen and likewise reports false.
                    case 1: // かくせい
                        if (TabBarController != null)
                        {
                            TabBarController.Select(TabContent.CARD_BOX, Content.CARD_BOX_POWER_UP_TOP);
                        }
                        else
                        {
                            Debug.LogError("TabBarController is null. Check logic in " + this.Content);
                        }

                        addCardBoxCallback(false);
                        break;

                    // Index 0 runs the item-use flow for adding a slot. The callback fires later
                    // with its outcome, for example true after a successful purchase.
                    case 0: // ゴールドスロット購入
                        UseAddMaxBoxSlot(null, (success) =>
                        {
                            addCardBoxCallback(success);
                        });
                        break;

                    // Any other index, such as a cancel button, reports false without navigating.
                    default:
                        addCardBoxCallback(false);
                        break;
                }

                // The raw index is reported after the branch runs, so in the purchase case it is
                // reported before the asynchronous purchase result arrives.
                if (selectAlertButtonCallback != null)
                {
                    selectAlertButtonCallback(index);
                }
            });
        }

        protected virtual bool ContentNavigationBarShadowRequired()
        {
            return false;
        }

        /// <summary>
        /// Stops the coroutine started for appearing and nulls it, so a repeated call does nothing.
        /// </summary>
        protected void StopAppearTask()
        {
            if (mAppearTask != null)
            {
                UnityUtils.StopCoroutine(mAppearTask);
                mAppearTask = null;
            }
        }

        /// <summary>
        /// Callback-style loader. If already loaded, only after runs, synchronously. If a load is
        /// in progress, it logs and returns without calling either action. Otherwise before runs,
        /// the load starts as a coroutine, and after runs once it completes.
        /// </summary>
        protected void LoadSwfBundles(Action before, Action after, params string[][] swfBundles)
        {
            if (mLoadedBundles)
            {
                after();
                return;
            }

            // mSwfBundles being set while not loaded is the in-progress marker; the requested set
            // is ignored in that case.
            if (mSwfBundles != null)
            {
                Debug.LogWarning("!\nバンドルロード中...");
                return;
            }
            
            // Recorded before loading so UnloadSwfBundles can release these bundles even if the
            // load has not finished.
            mSwfBundles = swfBundles;

            before();

            UnityUtils.StartCoroutine(Routine2.Serial(
                AssetOperationManager.WaitForOperation(LinkageSWF.LoadSwfs(mSwfBundles)),
                Routine2.Func(
                    () =>
                    {
                        // The flag is set before after() so that code in after() that loads again
                        // takes the immediate branch.
                        mLoadedBundles = true;
                        after();
                    }))
            );
        }

        /// <summary>
        /// Coroutine-style loader for use inside a subclass's own coroutine. It yields once per
        /// frame until the LinkageSWF operation stops waiting, and skips the load when
        /// mLoadedBundles is already true.
        /// </summary>
        protected IEnumerator LoadSwfBundles(params string[][] swfBundles)
        {
            if (!mLoadedBundles)
            {
                mSwfBundles = swfBundles;
                var operation = LinkageSWF.LoadSwfs(mSwfBundles);
                while (operation.keepWaiting)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Releases whatever set is recorded and resets both fields, so the controller can load
        /// bundles again afterwards.
        /// </summary>
        protected void UnloadSwfBundles()
        {
            if (mSwfBundles != null)
            {
                LinkageSWF.UnloadSwfs(mSwfBundles);
            }

            mSwfBundles = null;
            mLoadedBundles = false;
        }

        /// <summary>
        /// Loads only when no set is recorded yet; calling again with different names does nothing
        /// until UnloadUGUIBundles clears the field.
        /// </summary>
        protected IEnumerator LoadUGUIBundles(params string[] uguiBundles)
        {
            if (mUGUIBundles == null)
            {
                mUGUIBundles = uguiBundles;
                var operation = AssetBundleUtils.LoadUGUIBundles(mUGUIBundles);
                while (operation.keepWaiting)
                {
                    yield return null;
                }
            }
        }

        protected void UnloadUGUIBundles()
        {
            if (mUGUIBundles != null)
            {
                AssetBundleUtils.UnloadUGUIBundles(mUGUIBundles);
            }
            
            mUGUIBundles = null;
        }

        /// <summary>
        /// Coroutine that finishes only when the server reports no asset change. On a change,
        /// checking is never cleared, so the caller's coroutine stays suspended while the alert
        /// sends the user back to the title screen.
        /// </summary>
        protected IEnumerator CheckAssetLastModified()
        {
            bool checking = true;
            AssetLastModifiedHelper.Check((modified) =>
            {
                if (modified)
                {
                    // The scene is unlocked so the alert's button can be pressed.
                    MainScene.Instance.Unlock();

                    AlertsFactory.CreateAssetModified(
                        CameraHelper.AlertLayer, 
                        (sender, index) =>
                        {
                            // The currently selected tab is handed to BackToTitle, which requires
                            // TabBarController to be set when the alert is answered.
                            var content = this.TabBarController.SelectedTabContent;
                            MainScene.Instance.BackToTitle(content);
                        });
                }
                else
                {
                    checking = false;
                }
            });

            while (checking)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Runs the login bonus flow only once first play is complete; otherwise checking starts
        /// false and the loop below is skipped.
        /// </summary>
        protected IEnumerator CheckLoginBonus()
        {
            bool checking = FirstPlayHelper.Completed;

            if (checking)
            {
                // The bonus controller is shown without animation on the modal layer and destroyed
                // inside its own completion callback.
                var controller = new LoginBonusController(CameraHelper.ModalLayer);
                controller.Appear(false);
                controller.Check(() =>
                {
                    controller.Destroy();
                    checking = false;
                    controller = null;

                    // The scene is locked again when the bonus flow ends, so the chained steps
                    // that follow run locked.
                    MainScene.Instance.Lock();
                });
            }

            while (checking)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Coroutine that shows the news web view when the server says it is needed. It is skipped
        /// when first play is not complete or when requiredCheck is false; in those cases it
        /// returns after the first check of checking.
        /// </summary>
        protected IEnumerator CheckNews(bool requiredCheck = true)
        {
            bool checking = true;

            if (FirstPlayHelper.Completed && requiredCheck != false)
            {
                NewsCheckHelper.Check((reqiured) =>
                {
                    if (reqiured)
                    {
                        // Unlocks so the user can use the news web view, then locks again in its
                        // close callback before letting the coroutine continue.
                        MainScene.Instance.Unlock();
                        this.PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW_NEWS, null, (param) =>
                        {
                            MainScene.Instance.Lock();
                            checking = false;
                        });
                    }
                    else
                    {
                        checking = false;
                    }
                });
            }
            else
            {
                checking = false;
            }
            
            while (checking)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Creates and attaches the view container once. A second call only logs an error, so an
        /// existing view is never replaced.
        /// </summary>
        protected virtual void LoadView()
        {
            if (mView_mc != null)
            {
                Debug.LogError("View already exists.");
                return;
            }

            this.mView_mc = new AppDisplayObjectContainer();
            mContainer_mc.addChild(mView_mc);

            // ナビゲーションバーの影を表示する。
            if (this.PreferredNavigationBarShadowHidden() && this.ContentNavigationBarShadowRequired())
            {
                var shadow = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "NavigationBarBase_Shadow");
                mView_mc.addChild(shadow);
                // The shadow is placed directly under the navigation bar height and stretched to
                // the stage width.
                shadow.y = LayoutUtils.NAV_BAR_H;
                LayoutUtils.FitToStageWidth(shadow);
            }
        }

        /// <summary>
        /// DisconnectPvP and ConnectPvP switch the live PvP connection off and on through
        /// PvPReadyHelper.
        /// </summary>
        protected void DisconnectPvP()
        {
            PvPReadyHelper.ActivatePvPLive(false);
        }

        protected void ConnectPvP()
        {
            PvPReadyHelper.ActivatePvPLive(true);
        }

        /// <summary>
        /// Shows a web view modal that destroys itself when closed and then forwards the close
        /// parameter. The controller variable is declared first so the lambda can refer to the
        /// instance being built.
        /// </summary>
        protected void PresentModalWebViewController(DisplayObjectContainer container, Content content, string url = null, Action<object> closeCallback = null)
        {
            ModalWebViewController controller = null;
            controller = new ModalWebViewController(container, content, url, (param) =>
            {
                controller.Destroy();
                controller = null;

                if (closeCallback != null)
                {
                    closeCallback(param);
                }
            });

            controller.Appear(true);
        }

        /// <summary>
        /// Locks the scene while the battle check runs, unlocks when the reason arrives, then
        /// handles it. callback runs for OK, STAMINA_SHORT, and for MAX_BOX_SLOT and
        /// STAMINA_CONSUMED when recovery fails. In the two penalty cases and the unfinished-battle
        /// case callback is never called; the alert decides what happens next.
        /// </summary>
        protected void CheckCanPlayBattle(int requireStamina, Action<BattleDisableReason> callback)
        {
            MainScene.Instance.Lock();

            CanBattleValidator.Check(requireStamina, (reason) =>
            {
                MainScene.Instance.Unlock();

                switch (reason)
                {
                    case BattleDisableReason.PVP_PENALTY_NOW:
                        AlertsFactory.CreatePvPPenaltyNow(CameraHelper.AlertLayer, (sender, index) =>
                        {
                            // No operation.
                        });

                        break;

                    // A positive choice on the penalty-complete alert resumes the pending PvP
                    // battle instead of reporting back.
                    case BattleDisableReason.PVP_PENALTY_RESULT:
                        AlertsFactory.CreatePvPPenaltyComplete(CameraHelper.AlertLayer, (sender, index) =>
                        {
                            if (sender.IsSelectPositive)
                            {
                                BattleNavigationHelper.ResumePvPBattle();
                            }
                        });

                        break;

                    // A positive choice resumes the unfinished quest battle; otherwise nothing
                    // further happens.
                    case BattleDisableReason.EXIST_UNCOMPLETE_CPU_BATTLE:
                        AlertsFactory.CreateExistUncompleteBattle(CameraHelper.AlertLayer, (sender, index) =>
                        {
                            if (sender.IsSelectPositive)
                            {
                                BattleNavigationHelper.ResumeQuestBattle();
                            }
                        });

                        break;

                    // After a slot is bought successfully the whole check runs again from the
                    // start, because other conditions may still block the battle. Otherwise the
                    // MAX_BOX_SLOT reason is reported.
                    case BattleDisableReason.MAX_BOX_SLOT:
                        ConfirmMaxBoxSlot((success) =>
                        {
                            if (success)
                            {
                                CheckCanPlayBattle(requireStamina, callback);
                            }
                            else
                            {
                                callback(reason);
                            }
                        });
                        break;

                    // Same retry pattern as the slot case. If stamina is already full,
                    // UseStaminaRecovery reports false, so STAMINA_CONSUMED is returned to the
                    // caller.
                    case BattleDisableReason.STAMINA_CONSUMED:
                        UseStaminaRecovery(null, StaminaRecoveryReason.BATTLE, (success) =>
                        {
                            if (success)
                            {
                                CheckCanPlayBattle(requireStamina, callback);
                            }
                            else
                            {
                                callback(reason);
                            }
                        });
                        break;

                    // The shortfall alert shows the required stamina, and the reason is reported
                    // once any button is pressed.
                    case BattleDisableReason.STAMINA_SHORT:
                        AlertsFactory.CreateShortStamina(CameraHelper.AlertLayer, requireStamina, (alert, index) =>
                        {
                            callback(reason);
                        });
                        break;

                    case BattleDisableReason.OK:
                        callback(reason);
                        break;
                }
            });
        }

        /// <summary>
        /// 購入モーダルウィンドウを表示する。
        /// </summary>
        protected void PresentModalPurchaseController(bool closeOnPurchased, bool connectLiveServerOnDestroy, ImmutablePurchaseSaleModel saleProduct = null, Content destinationContent = Content.UNKNOWN, Action<bool, Content> closeCallback = null)
        {
            PurchaseNavigationController controller = null;
            controller = new PurchaseNavigationController(CameraHelper.ModalLayer, closeOnPurchased, connectLiveServerOnDestroy, saleProduct, (purchased, toContent) =>
            {
                controller.Destroy();
                controller = null;

                if (closeCallback != null)
                {
                    closeCallback(purchased, toContent);
                }
            });

            // destinationContent is passed to Appear so the purchase navigation can open directly
            // on that content.
            controller.Appear(true, destinationContent);
        }

        /// <summary>
        /// 他人編成のキャラ詳細を表示する。
        /// </summary>
        protected void PresentReferenceCardDetail(string referenceCardId, Action closeCallback = null)
        {
            DestroyCardDetailViewController(mCardDetailController);

            mCardDetailController = new ReferenceCardDetailViewController(CameraHelper.ModalLayer, referenceCardId, (sender) =>
            {
                CloseCharaDetail(closeCallback);
            });

            mCardDetailController.Appear(true);
        }


        /// <summary>
        /// 他人編成のキャラ詳細を表示する。
        /// </summary>
        protected void PresentOthersCardDetail(MutableCardModel card, Action closeCallback = null)
        {
            DestroyCardDetailViewController(mCardDetailController);

            mCardDetailController = new OthersCardDetailViewController(CameraHelper.ModalLayer, card, (sender) =>
            {
                CloseCharaDetail(closeCallback);
            });

            mCardDetailController.Appear(true);
        }

        /// <summary>
        /// 自分所持状態のキャラ詳細を表示する。
        /// </summary>
        protected void PresentPosessionCardDetail(MutableCardModel card, CardSpecialInfo specialInfo, bool editable, Action closeCallback = null)
        {
            DestroyCardDetailViewController(mCardDetailController);

            mCardDetailController = new PosessionCardDetailViewController(CameraHelper.ModalLayer, card, specialInfo, editable, (sender) =>
            {
                CloseCharaDetail(closeCallback);
            });

            mCardDetailController.Appear(true);
        }

        /// <summary>
        /// 自分所持状態のキャラ詳細を表示する。
        /// </summary>
        protected void PresentNavigatablePosessionCardDetail(MutableCardModel card, CardSpecialInfo specialInfo, bool editable, DeckValidator deckValidator, Action<Content, ImmutableCardModel> beforeNavigationCallback, Action<ImmutableCardModel> closeCallback)
        {
            DestroyCardDetailViewController(mCardDetailController);

            mCardDetailController = new PosessionCardDetailViewController(CameraHelper.ModalLayer, card, specialInfo, editable, (sender) =>
            {
                // The requested target is read from the field, which at this point still refers to
                // the controller that raised the close.
                Content wantsNavigateContent = mCardDetailController.WantsNavigateContentWhenClosed;
                ImmutableCardModel wantsNavigateCard = mCardDetailController.WantsNavigateCardWhenClosed;

                // Navigation requires both a deck validator and a requested card; without either
                // the close is handled as a plain close.
                if (deckValidator == null || wantsNavigateCard == null)
                {
                    wantsNavigateContent = Content.UNKNOWN;
                }

                // Only power-up and evolution are allowed as targets; every other content,
                // including sale, is turned into UNKNOWN.
                switch (wantsNavigateContent)
                {
                    case Content.CARD_BOX_POWER_UP_TOP:
                    case Content.CARD_BOX_EVOLUTION_TOP:
                        break;

                    default:
                        wantsNavigateContent = Content.UNKNOWN;
                        break;
                }

                if (wantsNavigateContent != Content.UNKNOWN)
                {
                    if (beforeNavigationCallback != null)
                    {
                        beforeNavigationCallback(wantsNavigateContent, wantsNavigateCard);
                    }

                    // The options carry the UqId of the card passed into this method, and the card
                    // box tab opens on the chosen content.
                    var options = new NavigationOptions();
                    options.CardUqId = card.UqId;
                    MainSceneHelper.SelectTab(TabContent.CARD_BOX, wantsNavigateContent, options);
                }
                else
                {
                    // The sold card is read before the controller is destroyed, because afterwards
                    // it is no longer reachable.
                    var saledCard = sender.SaledCard;

                    DestroyCardDetailViewController(mCardDetailController, () =>
                    {
                        mCardDetailController = null;

                        if (closeCallback != null)
                        {
                            closeCallback(saledCard);
                        }
                    });
                }
            });

            mCardDetailController.SetDeckValidator(deckValidator);
            mCardDetailController.Appear(true);
        }

        /// <summary>
        /// 自分所持状態のキャラ詳細から、次の画面への遷移が指定されているかを確認し、必要なら目的画面へ遷移する。
        /// </summary>
        protected Content CheckNavigationFromCardDetail(CardDetailViewController controller, Action<Content> beforeNavigationCallback = null)
        {
            if (controller == null)
            {
                return Content.UNKNOWN;
            }

            Content wantsNavigateContent = controller.WantsNavigateContentWhenClosed;
            ImmutableCardModel wantsNavigateCard = controller.WantsNavigateCardWhenClosed;

            // With no requested card, no navigation takes place whatever content was asked for.
            if (wantsNavigateCard == null)
            {
                return Content.UNKNOWN;
            }

            switch (wantsNavigateContent)
            {
                case Content.CARD_BOX_SALE:
                case Content.CARD_BOX_POWER_UP_TOP:
                case Content.CARD_BOX_EVOLUTION_TOP:
                    {
                        if (beforeNavigationCallback != null)
                        {
                            beforeNavigationCallback(wantsNavigateContent);
                        }

                        var options = new NavigationOptions();
                        options.CardUqId = wantsNavigateCard.UqId;
                        MainSceneHelper.SelectTab(TabContent.CARD_BOX, wantsNavigateContent, options);
                        return wantsNavigateContent;
                    }
            }

            return Content.UNKNOWN;
        }

        /// <summary>
        /// キャラ詳細を閉じる。
        /// </summary>
        protected void DestroyCardDetailViewController(CardDetailViewController controller, Action closeCallback = null)
        {
            if (controller == null)
            {
                return;
            }

            controller.Disappear(true);
            controller.Destroy();
            controller = null;

            if (closeCallback != null)
            {
                closeCallback();
            }
        }

        /// <summary>
        /// Runs the add-box-slot item flow; the item controller is destroyed before the result is
        /// passed on. A null list is what ConfirmMaxBoxSlot passes.
        /// </summary>
        protected void UseAddMaxBoxSlot(ImmutableVCItemListModel list, Action<bool> callback)
        {
            UseVCItemController controller = null;
            controller = new UseVCItemController(CameraHelper.ModalLayer);
            controller.StartUseItem(list, VCItemId.ADDCARDBOXSLOT, (isSuccess) =>
            {
                controller.Destroy();
                callback(isSuccess);
            });
        }

        protected void UseStaminaRecovery(ImmutableVCItemListModel list, StaminaRecoveryReason reason, Action<bool> callback)
        {
            // At full stamina no item flow starts: an alert is shown and false is reported at
            // once. In CheckCanPlayBattle that leads to STAMINA_CONSUMED being reported.
            if (UserManager.Instance.User.IsMaxStamina)
            {
                AlertsFactory.CreateAlreadyMaxStamina(CameraHelper.AlertLayer, null); // 既にスタミナ満タンアラートを表示。
                callback(false);
                return;
            }

            UseVCItemController controller = null;
            controller = new UseVCItemController(CameraHelper.ModalLayer);
            // The reason is set before StartUseItem so the item controller has it while the flow
            // runs.
            controller.StaminaRecoveryReason = reason;
            controller.StartUseItem(list, VCItemId.RECOVERY, (isSuccess) =>
            {
                controller.Destroy();
                callback(isSuccess);
            });
        }

        /// <summary>
        /// リリアのひとことパネルを表示する。
        /// </summary>
        protected void ShowLiliaNavPanelIfRequired(LiliaStatusBit liliaStatus, Action completeCallback = null)
        {
            // completeCallback always runs once: synchronously when the panel is skipped (first
            // play not complete, or no panel needed for this status), or after the panel closes.
            if (!FirstPlayHelper.Completed || !LiliaNavHelper.RequiredNavigationPanelAt(liliaStatus))
            {
                if (completeCallback != null)
                {
                    completeCallback();
                }

                return;
            }

            LiliaNavPanelViewController.Create(CameraHelper.ModalLayer, liliaStatus, () =>
            {
                if (completeCallback != null)
                {
                    completeCallback();
                }
            });
        }

        /// <summary>
        /// カードボックス内のデッキ編成へジャンプする。
        /// </summary>
        /// <param name="targetDeckNo">指定するデッキ番号。</param>
        protected void JumpToCardBoxDeckFormation(int targetDeckNo)
        {
            // Does nothing when this screen has no tab bar; otherwise it opens deck formation in
            // the card box tab with the given deck number.
            if (TabBarController != null)
            {
                var options = new NavigationOptions();
                options.DeckNo = targetDeckNo;
                TabBarController.Select(TabContent.CARD_BOX, Content.DECK_FORMATION, options);
            }
        }

        /// <summary>
        /// イベントデッキ編成画面をモーダルで表示する。
        /// </summary>
        protected void PresentEventDeckModalNavigationController(DeckType targetDeckType, int targetDeckNo, BattleAreaModel area, bool connectLiveServerOnDismiss, bool clearAllMaterialsOnDestroy, Action<EventDeckModalNavigationController> dismissCallback)
        {
            CameraHelper.UILayer.visible = false; // 親のGameObjectがアクティブな状態でHideState.DONE状態が続くと、EventDeckModalNavigationControllerがactivateにならない場合がある。
            // The main background is hidden along with the UI layer and both are restored when the
            // modal is dismissed.
            MainScene.Instance.HiddenBackground = true;

            EventDeckModalNavigationController nav = null;
            // On dismiss the layers are restored before dismissCallback runs, and nav is destroyed
            // only after it, so the callback can still read the dismissed controller.
            nav = new EventDeckModalNavigationController(CameraHelper.ModalLayer, targetDeckType, area, connectLiveServerOnDismiss, clearAllMaterialsOnDestroy, (newDeckValidator) =>
            {
                CameraHelper.UILayer.visible = true;
                MainScene.Instance.HiddenBackground = false;

                if (dismissCallback != null)
                {
                    dismissCallback(nav);
                }

                nav.Destroy();
                nav = null;
            });

            // The target deck number travels in the navigation options given to Appear.
            var options = new NavigationOptions();
            options.DeckNo = targetDeckNo;
            nav.Appear(true, Content.UNKNOWN, options);
        }

        /// <summary>
        /// ナビゲーションバーにボーナスプレートを表示する。
        /// </summary>
        protected void AddBonusPlateToNavigationBar(List<IBonus> bonus)
        {
            // A null list returns at once and leaves any existing plate in place. An empty list
            // removes the current plate and adds nothing.
            if (bonus == null)
            {
                return;
            }

            this.RemoveBonusPlateFromNavigationBar();

            // The plate is attached only when a navigation bar exists, and it is tracked in
            // mBonusPlateView_mc so Disappear and Destroy can remove it.
            if (this.HasNavigationBar && bonus.Count > 0)
            {
                mBonusPlateView_mc = new BonusPlateView(bonus);
                NavigationController.NavigationBar.addChild(mBonusPlateView_mc);
            }
        }

        /// <summary>
        /// ナビゲーションバーにあるボーナスプレートを削除する。
        /// </summary>
        protected void RemoveBonusPlateFromNavigationBar()
        {
            // The plate is destroyed before being detached from the bar, and the field is cleared
            // so a second call does nothing.
            if (mBonusPlateView_mc != null)
            {
                mBonusPlateView_mc.Destroy();
                NavigationController.NavigationBar.removeChild(mBonusPlateView_mc);
                mBonusPlateView_mc = null;
            }
        }

        /// <summary>
        /// ReversiChannelのWebViewを表示する。
        /// </summary>
        /// <param name="finishCallback">WebViewが閉じられた時のコールバック。</param>
        protected void PresentReversiChannel(Action<object> finishCallback = null)
        {
            // The channel is marked read as soon as it is opened; the checked time is saved only
            // when the web view closes, using the API clock's current time.
            UserManager.Instance.ReadReversiChannel();

            PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, StaticData.Instance.ReversiChannelURL, (param) =>
            {
                UserPrefs.ReversiChCheckedTime = APIClock.Instance.Now;

                if (finishCallback != null)
                {
                    finishCallback(param);
                }
            });
        }

        /// <summary>
        /// Stops tweens on the view before destroying it, so none keep running on a destroyed
        /// object, then detaches it and drops both references.
        /// </summary>
        private void RemoveView()
        {
            if (mView_mc == null)
            {
                return;
            }

            pumpkin.tweener.Tweener.removeTweens(mView_mc);
            mView_mc.Destroy();
            mContainer_mc.removeChild(mView_mc);
            mContainer_mc = null;
            mView_mc = null;
        }

        /// <summary>
        /// Shared close handler for the simple card detail variants: destroys the current modal,
        /// clears the field, then calls the caller's callback if one was given.
        /// </summary>
        private void CloseCharaDetail(Action closeCallback)
        {
            DestroyCardDetailViewController(mCardDetailController, () =>
            {
                mCardDetailController = null;

                if (closeCallback != null)
                {
                    closeCallback();
                }
            });
        }
    }
}
