/*
 * Shows the card box top screen and routes the player to card box sub-screens such as deck
 * formation, power-up, evolution, sale, possession, helper list, stamps and evolution items.
 * Appear picks the destination, and a one-time appear task then checks assets, the login bonus and
 * news, fetches bonus data, and preloads SWF bundles and the power-up and evolution sound banks
 * while the scene is locked. Once that task has finished, MoveToContent either builds the top view
 * or pushes or presents the chosen controller. The top view reports taps back through
 * ReadyToContent, so later moves skip the loading.
 */
using System;
using System.Collections;

using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

using UnityEngine;

using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
    /// <summary>
    /// [駒箱] トップ画面
    /// </summary>
    public class CardBoxTopViewController : AppViewController
    {
        /// <summary>
        /// Set by the final step of the appear task; once true, StartAppearTask runs its callback
        /// immediately, so loading happens at most once per controller.
        /// </summary>
        private bool mIsCompletedAppearTask;
        /// <summary>
        /// Filled by RetrieveBonus. It is read in MoveToContent and AddTopView, which only run
        /// after the appear task completes, so it is never read before it is set.
        /// </summary>
        private MutableCardBoxBonusModel mBonus;
        private CardBoxTopView mTopView_mc;

        public CardBoxTopViewController(AppDisplayObjectContainer container)
            : base(container)
        {
            Content = Content.CARD_BOX_TOP;
            Title = "駒箱";
        }

        /// <summary>
        /// The navigation bar detail is hidden for this screen and shown again in Disappear.
        /// </summary>
        public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            NavigationController.NavigationBar.HiddenDetail = true;
            ConnectPvP();
            // UNKNOWN (the tab bar's "no destination given") shows the top screen itself.
            ReadyToContent(destinationContent != global::Content.UNKNOWN ? destinationContent : Content);
        }

        /// <summary>
        /// Removing the top view also removes the bonus plate from the navigation bar before the
        /// detail area is shown again.
        /// </summary>
        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
            RemoveTopView();
            NavigationController.NavigationBar.HiddenDetail = false;
        }

        /// <summary>
        /// The sound banks unloaded here are the ones loaded during the appear task, so they stay
        /// loaded for the controller's whole lifetime.
        /// </summary>
        public override void Destroy()
        {
            RemoveTopView();
            AudioUtils.UnloadBanks(
                AudioBankType.MAIN_POWERUP,
                AudioBankType.MAIN_EVOLUTION
            );
            base.Destroy();
        }

        public override bool ProfileHeaderHidden()
        {
            return false;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.CARD_BOX;
        }

        /// <summary>
        /// The destination is stored before starting the task because StartAppearTask reads
        /// mDestinationContent when deciding whether news is checked for the top screen.
        /// </summary>
        private void ReadyToContent(Content content)
        {
            mDestinationContent = content;

            StartAppearTask(() =>
            {
                MoveToContent();
            });
        }

        /// <summary>
        /// The scene is locked for the whole chain and unlocked only in the last step, so input
        /// stays blocked until every check and preload has finished. The running task is stopped
        /// first so two chains never overlap.
        /// </summary>
        private void StartAppearTask(Action completeCallback)
        {
            if(mIsCompletedAppearTask)
            {
                completeCallback();
                return;
            }

            StopAppearTask();
            MainScene.Instance.Lock(true);

            // Routine.Serial runs each step to completion in order; a step that blocks, such as
            // RetrieveBonus retrying after errors, holds back every later step.
            mAppearTask = Routine.Serial(
                // アセットの更新をチェックする（無いとは思うが、サーバーによってはあるかも）
                CheckAssetLastModified(),
                // ログインボーナスがあるかをチェックする
                CheckLoginBonus(),
                // お知らせがあるかをチェックする
                CheckNews(mDestinationContent == Content),
                // ボーナス情報を取ってくる
                RetrieveBonus(),
                // 必要なswfを読み込んでおく
                LoadSwfBundles(
                    LinkageSWF.CARD_BOX_TOP,
                    LinkageSWF.CARD_POWERUP,
                    LinkageSWF.CARD_EVOLVE,
                    LinkageSWF.CARD_BOX,
                    LinkageSWF.EVO_ITEM_BOX
                ),
                // 強化＆進化は効果音のサイズが大きいので、先読みはここで行う（先に行われたロードは優先度が高い）
                AssetOperationManager.WaitForOperation(AudioUtils.LoadBanks(
                    AudioBankType.MAIN_POWERUP,
                    AudioBankType.MAIN_EVOLUTION
                )),
                // 後片付け
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    mIsCompletedAppearTask = true;
                    completeCallback();
                })
            );
            UnityUtils.StartCoroutine(mAppearTask);
        }

        /// <summary>
        /// Each case matches a Content value from Appear or from the top view's callback. The top
        /// screen refreshes the bonus model before building its view. Any other value only logs an
        /// error and leaves the screen unchanged.
        /// </summary>
        private void MoveToContent()
        {
            switch (mDestinationContent)
            {
            case Content.CARD_BOX_TOP:
                mBonus.Update();
                AddTopView();
                break;
            case Content.DECK_FORMATION:
                PushDeckFormationViewController();
                break;
            case Content.EVOLUTION_BOX:
                PushEvolutionBoxViewController();
                break;
            case Content.CARD_BOX_POWER_UP_TOP:
                PushPowerUpViewController();
                break;
            case Content.CARD_BOX_EVOLUTION_TOP:
                PushEvolutionViewController();
                break;
            case Content.CARD_BOX_SALE:
                PushSaleViewController();
                break;
            case Content.STOCK_DECK_LIST:
                PresentDeckStorageViewController();
                break;
            case Content.CARD_BOX_POSSESSION:
                PushPossessionViewController();
                break;
            case Content.CARD_BOX_HELPER_LIST:
                PushSetHelperViewController();
                break;
            case Content.STAMP_TOP:
                PushStampTopViewController();
                break;
            default:
                Debug.LogError($"Invalid content in card box.\n{mDestinationContent}");
                break;
            }
        }

        /// <summary>
        /// Retries until the bonus API succeeds. On failure the scene is unlocked so the error
        /// alert can be used, then locked again when it is dismissed, and the loop starts a fresh
        /// request. The coroutine polls the waiting flag once per frame, because the API reports
        /// through callbacks.
        /// </summary>
        private IEnumerator RetrieveBonus()
        {
            while (true)
            {
                var waiting = true;
                var error = false;
                var apiCache = new CardBoxBonusAPICache();
                apiCache.Retrieve(
                    (bonus) =>
                    {
                        mBonus = bonus;
                        waiting = false;
                    },
                    (apiError) =>
                    {
                        MainScene.Instance.Unlock();
                        AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) =>
                        {
                            MainScene.Instance.Lock(true);
                            error = true;
                            waiting = false;
                        });
                    }
                );
                while (waiting)
                {
                    yield return null;
                }
                if (!error)
                {
                    yield break;
                }
            }
        }

        /// <summary>
        /// The bonus plate is added first because its height sets the top view's layout; without a
        /// plate view the height is 0.
        /// </summary>
        private void AddTopView()
        {
            RemoveTopView();

            AddBonusPlateToNavigationBar(mBonus.PowerUpBonusList.List);

            var plateHeight = mBonusPlateView_mc != null ? mBonusPlateView_mc.BaseHeight : 0;
            // Choosing a menu item in the top view calls ReadyToContent. Because the appear task
            // has already completed, this goes straight to MoveToContent.
            mTopView_mc = new CardBoxTopView(plateHeight, LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR, (content) =>
            {
                ReadyToContent(content);
            });
            mView_mc.addChild(mTopView_mc);
        }

        /// <summary>
        /// Safe to call repeatedly: the plate is always removed, and the view is destroyed and
        /// detached only when one exists, then cleared so a second call does nothing.
        /// </summary>
        private void RemoveTopView()
        {
            RemoveBonusPlateFromNavigationBar();

            if (mTopView_mc != null)
            {
                mTopView_mc.Destroy();
                mView_mc.removeChild(mTopView_mc);
                mTopView_mc = null;
            }
        }

        private void PushDeckFormationViewController()
        {
            var vc = new DeckListViewController(NavigationController.ContentView, DeckType.NORMAL);
            NavigationController.PushViewController(vc, global::Content.UNKNOWN, CurrentNavigationOptions);
        }

        /// <summary>
        /// This is the only push here that passes no navigation options.
        /// </summary>
        private void PushEvolutionBoxViewController()
        {
            var vc = new EvolutionBoxViewController(NavigationController.ContentView);
            NavigationController.PushViewController(vc);
        }

        private void PushPowerUpViewController()
        {
            var vc = new PowerUpCardBoxViewController(NavigationController.ContentView);
            NavigationController.PushViewController(vc, global::Content.UNKNOWN, CurrentNavigationOptions);
        }

        private void PushEvolutionViewController()
        {
            var vc = new EvolutionCardBoxViewController(NavigationController.ContentView);
            NavigationController.PushViewController(vc, global::Content.UNKNOWN, CurrentNavigationOptions);
        }

        private void PushSaleViewController()
        {
            var vc = new SaleCardBoxViewController(NavigationController.ContentView);
            NavigationController.PushViewController(vc, global::Content.UNKNOWN, CurrentNavigationOptions);
        }

        /// <summary>
        /// Deck storage is created as a modal controller rather than pushed onto this navigation
        /// stack.
        /// </summary>
        private void PresentDeckStorageViewController()
        {
            StockDeckModalNavigationController.Create();
        }

        private void PushPossessionViewController()
        {
            var vc = new PossessionCardBoxViewController(NavigationController.ContentView);
            NavigationController.PushViewController(vc, global::Content.UNKNOWN, CurrentNavigationOptions);
        }

        private void PushSetHelperViewController()
        {
            var vc = new HelperCardListViewController(NavigationController.ContentView);
            NavigationController.PushViewController(vc, global::Content.UNKNOWN, CurrentNavigationOptions);
        }

        private void PushStampTopViewController()
        {
            var vc = new StampTopViewController(NavigationController.ContentView);
            NavigationController.PushViewController(vc, global::Content.UNKNOWN, CurrentNavigationOptions);
        }
    }
}
