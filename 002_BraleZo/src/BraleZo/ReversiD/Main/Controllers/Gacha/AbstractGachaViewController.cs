/*
 * Base for screens that run one gacha draw and then present its result. A subclass supplies
 * RetrieveGacha and reports the outcome through OnGachaSuccess or OnGachaFailure. On success, the
 * user's holdings are updated, the drawn characters' assets are preloaded, and the gacha machine
 * controller plays. When the machine finishes, a single card gets a rarity reveal and then a
 * detail view. Multiple cards go to a result grid, where each card can be revealed, followed by
 * any result messages and bingo. While the screen is up, PvP connections are refused. Destroy
 * restores the tab bar and frees the machine, the result view and the loaded materials.
 */
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Gacha;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Main.Controllers.Gacha
{
    public abstract class AbstractGachaViewController : AppViewController
    {
        /// <summary>
        /// Draw count given by the caller, kept for subclasses.
        /// </summary>
        protected int mTimes;
        protected ImmutableGachaModel mGacha;

        /// <summary>
        /// Null until a draw succeeds; Appear checks it so that appearing again after a draw does
        /// not start a second draw.
        /// </summary>
        protected ImmutableGachaResultModel mResult;

        protected GachaMachineViewController mMachineController;
        protected GachaResultView mResult_mc;

        /// <summary>
        /// Used at most once: OnGachaFailure clears it after calling it, so a later failure falls
        /// back to popping to the top view controller.
        /// </summary>
        private System.Action<APIError> mAPIErrorCallback;

        public AbstractGachaViewController(DisplayObjectContainer container, ImmutableGachaModel gacha, int times,
            System.Action<APIError> errorCallback)
            : base(container)
        {
            mGacha = gacha;
            mTimes = times;
            mAPIErrorCallback = errorCallback;

            Title = null;
        }

        public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN,
            INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // Registers a predicate that always answers false, so PvP readiness checks refuse to
            // connect, and drops any connection already open.
            PvPReadyHelper.RegisterConnectableFunc(IsConnectablePvPServer);
            DisconnectPvP();

            TabBarController.TabBar.Hidden = true;

            // A draw is requested only while no result exists yet.
            if (mResult == null)
            {
                RetrieveGacha();
            }
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            TabBarController.TabBar.Hidden = false;
        }

        public override void Destroy()
        {
            // The tab bar is shown again here too, so it comes back even if Destroy runs without a
            // preceding Disappear.
            TabBarController.TabBar.Hidden = false;
            
            PvPReadyHelper.UnregisterConnectableFunc(IsConnectablePvPServer);
            
            DestroyGachaMachineViewController();
            
            RemoveResultView();
            
            // Releases materials loaded for the result displays before the base teardown.
            MaterialManager.UnloadAllMaterials();

            base.Destroy();
        }

        protected abstract void RetrieveGacha();

        protected void OnGachaSuccess(ImmutableGachaResultModel result)
        {
            //所持物 カードの更新
            UserManager.Instance.UpdateGachaResult(result);

            mResult = result;

            List<string> charaIds = new List<string>();
            // The card ids are collected so that the character assets for every drawn card can be
            // preloaded in one step.
            mResult.Cards.ForEach(card => { charaIds.Add(card.Id); });
            
            // Runs strictly in order: the preload finishes before the lock is released and the
            // machine is shown. Tablets load the "Main" variant and other devices load "512".
            var routine = Routine.Serial(
                AssetBundleUtils.PreloadCharas(charaIds, UnityUtils.IsTablet ? "Main" : "512"), 
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();

                    PresentGachaMachineViewController();
                })
            );

            UnityUtils.StartCoroutine(routine);
        }

        protected void OnGachaFailure(APIError apiError)
        {
            AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) =>
            {
                // A caller-supplied error handler replaces the default pop to the top view
                // controller.
                if (mAPIErrorCallback != null)
                {
                    mAPIErrorCallback(apiError);
                    mAPIErrorCallback = null;
                }
                else
                {
                    NavigationController.PopToTopViewController();
                }
            }, "閉じる");
        }


        protected void RemoveResultView()
        {
            if (mResult_mc != null)
            {
                mResult_mc.Destroy();
                mView_mc.removeChild(mResult_mc);
                mResult_mc = null;
            }
        }

        private bool IsSingleGacha
        {
            // True only for exactly one card; any other count, such as a ten-card draw, takes the
            // multiple-card path.
            get { return mResult.Cards.Count == 1; }
        }

        private void ShowGachaResultView()
        {
            if (IsSingleGacha)
            {
                ShowSingleGacha();
            }
            else
            {
                ShowMultipleGachas();
            }
        }

        //ガチャマシーンは最上位なので NavigationController は使用しない
        private void PresentGachaMachineViewController()
        {
            // The machine is added straight into this controller's view and not pushed, with
            // FinishGachaMachine as its completion callback.
            TabBarController.TabBar.Hidden = true;
            NavigationController.NavigationBar.Hidden = true;

            mMachineController = new GachaMachineViewController(mResult, FinishGachaMachine, mView_mc);
            mMachineController.Appear(true);
        }

        private void DestroyGachaMachineViewController()
        {
            if (mMachineController != null)
            {
                mMachineController.Destroy();
                mMachineController = null;
            }
        }

        private void FinishGachaMachine()
        {
            // The machine is only hidden here; it is destroyed in Destroy.
            mMachineController.Disappear(false);

            TabBarController.TabBar.Hidden = false;

            NavigationController.Title = "ガチャ 結果";

            ShowGachaResultView();
        }

        private void ShowSingleGacha()
        {
            // Chains three steps for the only card: rarity reveal, then the detail modal for index
            // 0, then FinishSingleGacha.
            PresentCardRarityDisplay(mResult.Cards[0], () => { PresentCardDetailModalView(0, () => { FinishSingleGacha(); }); });
        }

        private void FinishSingleGacha()
        {
            // If a username still has to be registered, the flow switches to the PvP battle tab
            // and skips any reward panel and the pop.
            if (FirstPlayHelper.RequiredRegisterUsername)
            {
                TabBarController.Select(TabContent.PVP_BATTLE);
                return;
            }

            // When the result carries a Lilia reward, its panel is shown first and closing it pops
            // to the top view controller; otherwise the pop happens at once.
            if (mResult.LiliaReward != null)
            {
                //リリア報酬表示
                LiliaNavMainPanelViewController liliaNavMainPanel =
                    LiliaNavMainPanelViewController.Create(CameraHelper.ModalLayer,
                        () => { NavigationController.PopToTopViewController(); });
                liliaNavMainPanel.ShowWhenCompletedStatus(mResult.LiliaReward);
            }
            else
            {
                NavigationController.PopToTopViewController();
            }
        }

        private void ShowMultipleGachas()
        {
            // The navigation and tab bars stay locked while the grid is active; they are unlocked
            // either after the after-draw info finishes or when the user goes back.
            NavigationController.NavigationBar.Lock();
            if (TabBarController != null)
            {
                TabBarController.TabBar.Lock();
            }

            mResult_mc = new GachaResultView(mResult.Cards,
                //Layer上のカードを選択
                index =>
                {
                    // Ignores selections that arrive after the result view has been removed.
                    if (mResult_mc == null)
                    {
                        return;
                    }

                    mResult_mc.visible = false;

                    PresentCardRarityDisplay(mResult.Cards[index], () =>
                    {
                        //Layer上カード再表示
                        mResult_mc.ShowNextCard();
                        mResult_mc.visible = true;
                    });
                },
                //ガチャ終了後処理
                () =>
                {
                    // After all the cards have been handled, the optional messages and bingo play
                    // in sequence, and only then are the bars and the grid unlocked.
                    UnityUtils.StartCoroutine(ShowAfterInfo(() =>
                    {
                        NavigationController.NavigationBar.Lock(false);
                        if (TabBarController != null)
                        {
                            TabBarController.TabBar.Lock(false);
                        }

                        mResult_mc.Lock(false);
                    }));
                },
                //戻る
                () =>
                {
                    NavigationController.NavigationBar.Lock(false);
                    if (TabBarController != null)
                    {
                        TabBarController.TabBar.Lock(false);
                    }

                    // The result view is removed before popping so that it does not outlive the
                    // navigation change.
                    RemoveResultView();
                    NavigationController.PopToTopViewController();
                },
                //結果カード詳細を表示
                selectedIndex =>
                {
                    // When the detail modal closes, only the cell at that index is reloaded.
                    PresentCardDetailModalView(selectedIndex, () => { mResult_mc.ReloadAtIndex(selectedIndex); });
                });
            mView_mc.addChild(mResult_mc);
            
            // The grid starts locked and is unlocked only by the after-info completion above.
            mResult_mc.Lock(true);
        }

        private void PresentCardRarityDisplay(ImmutableCardModel card, System.Action completeCallback)
        {
            NavigationController.NavigationBar.Hidden = true;
            if (TabBarController != null)
            {
                TabBarController.TabBar.Hidden = true;
            }

            // Declared before construction so the completion lambda can capture the view and
            // destroy it.
            CharacterRarityView rarity_mc = null;

            // The 3D layers are switched on before the view is built; the completion lambda
            // switches them off, turns off the back 2D layer and restores the background before
            // calling completeCallback.
            CameraHelper.Activate3Ds(true);
            rarity_mc = new CharacterRarityView(CameraHelper.Back2DStage, card.Id, card.RarityType,
                CameraHelper.Front3DLayer, CameraHelper.Back3DLayer, () =>
                {
                    rarity_mc.Destroy();
                    // Removed from the ModalLayer, where it is added just after construction.
                    CameraHelper.ModalLayer.removeChild(rarity_mc);

                    NavigationController.NavigationBar.Title = "ガチャ 結果";
                    if (TabBarController != null)
                    {
                        TabBarController.TabBar.Hidden = false;
                    }

                    CameraHelper.Activate3Ds(false);
                    CameraHelper.ActivateBack2D(false);
                    MainScene.Instance.HiddenBackground = false;

                    completeCallback();
                }, 5000f);
            CameraHelper.ModalLayer.addChild(rarity_mc);

            CameraHelper.ActivateBack2D(true);
            MainScene.Instance.HiddenBackground = true;
        }

        private void PresentCardDetailModalView(int index, System.Action closeCallback)
        {
            // Opens the possession detail for the result card at that index and runs closeCallback
            // when it closes.
            PresentPosessionCardDetail(mResult.Cards[index] as MutableCardModel, null, true, closeCallback);
        }
        
        private bool IsConnectablePvPServer()
        {
            // Logs at error level, noting that PvP is not connected while the gacha is showing,
            // and refuses every time it is asked.
            Debug.LogError($"ガチャ表示中はPvPに接続しない。\n");

            return false;
        }

        private IEnumerator ShowAfterInfo(System.Action completeCallback)
        {
            // A half-second pause comes first; the messages are then shown and closed before the
            // bingo starts, and completeCallback runs last.
            yield return new WaitForSeconds(0.5f);
            
            yield return ShowMessagesIfExists();
            yield return ShowBingoIfExists();

            completeCallback();
        }

        private IEnumerator ShowMessagesIfExists()
        {
            // Skipped when the list is null or holds no message.
            if (mResult.ResultMessageList == null || mResult.ResultMessageList.IsEmptyMessage)
            {
                yield break;
            }

            var waiting = true;
            // The close callback clears the flag, and WaitWhile polls it, so this step ends only
            // after the messages are dismissed.
            ResultMessagesViewController.Create(mResult.ResultMessageList, (content) => waiting = false);

            yield return new WaitWhile(() => waiting);
        }

        private IEnumerator ShowBingoIfExists()
        {
            if (mResult.Bingo == null)
            {
                yield break;
            }

            var waiting = true;
            // The bingo controller is placed on the ModalLayer, and its close callback ends the
            // wait.
            GachaBingoViewController controller = new GachaBingoViewController(CameraHelper.ModalLayer, mResult.Bingo,
                () => { waiting = false; });
            controller.Appear(true);
            
            yield return new WaitWhile(() => waiting);
        }
    }
}
