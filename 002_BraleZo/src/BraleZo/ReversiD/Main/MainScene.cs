/*
 * Runs the main scene's lifetime as a single MonoBehaviour reached through Instance. Awake
 * registers the instance and builds the camera layers. Start clears caches and locks input, then
 * fetches the board JSON. It retries through an error alert until the fetch succeeds, and only
 * then creates the RootViewController and the background. Pause and resume save state and refresh
 * user data. BackToTitle runs DestroyView, the application restart and the destruction of this
 * object in sequence. The destruction then triggers OnDestroy, which clears all caches and
 * releases Instance.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Controllers.PvPBattle;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.tweener;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main
{
    public class MainScene : MonoBehaviour
    {
        // 現在のMainShenを取得する
        public static MainScene Instance { get; private set; }
        public MainSceneLayer LayerInfo { get; private set; }
        public RootViewController RootController { get; private set; }
        public PvPReadyNavigationController PvPReadyNavigation 
        { 
            // Null until AddRootController runs after the board JSON loads, and null again after
            // DestroyControllers.
            get { return RootController != null ? RootController.PvPReadyNavigationController : null; } 
        }

        BackgroundView mBg_mc = null;
        public bool HiddenBackground {
            get {
                // The background is shown or hidden by alpha alone, and reading gives true only at
                // alpha 0. Before AddBackground creates the view, the getter returns false and the
                // setter does nothing.
                if (mBg_mc == null) {
                    return false;
                }
                return mBg_mc.alpha == 0;
            }
            set {
                if (mBg_mc == null) {
                    return;
                }
                mBg_mc.alpha = value ? 0 : 1;
            }
        }
        public void ChangeBackgroundStyle (BackgroundStyle newStyle) {
            if (mBg_mc == null) {
                return;
            }
            mBg_mc.ChangeStyle (newStyle);
        }
        public SwipeRecognizer SwipeRecognizer { 
            // Looked up on the front 2D camera on each access instead of being stored.
            get { return CameraHelper.Front2D.GetComponent<SwipeRecognizer>(); } 
        }
		/// <summary>
		/// Becomes true when DestroyView starts and is never reset on this instance.
		/// </summary>
		public bool IsDestroyState {get; private set;}

        void Awake()
        {
            // A second instance destroys its own GameObject and throws, so the first instance
            // stays registered.
            if(Instance != null) {
				Destroy(gameObject);
				throw new Exception("MainSceneが複数インスタンス化された.");
            }
			Instance = this;
			LayerInfo = new MainSceneLayer ();
            FPSManager.ChangeFPS (FPS.LOW);
        }

        /// <summary>
        /// ようやくスタート処理
        /// </summary>
        void Start()
        {
            Alert.ClearAll();
            BitmapFontMCPool.Instance.ClearAll ();
			MainCaches.ResetViewCache();
			ApplicationMain.Instance.HideLoading ();
            // Input is locked before the board JSON request. After a failed request it is unlocked
            // only while the error alert is open.
            Lock(true);
            PlayBGMIfRequired();
            if(RootController != null) {
                throw new Exception("RootControllerは既に存在.\n");
            }
            RetrieveBoardJSON();
        }

        void OnApplicationQuit() {
            DestroyControllers ();
        }

        /// <summary>
        /// アプリケーションポーズ時に通知が来る
        /// </summary>
        /// <param name="pause">If set to <c>true</c> pause.</param>
        void OnApplicationPause (Boolean pause)
        {
            ApplicationUtils.Resume(pause);
            // On pause, PvP live is switched off unless the ready process is running, and the
            // pause time and card cache are saved.
            if (pause) {
                if (!MainSceneHelper.RunningReadyProccess) {
                    PvPReadyHelper.ActivatePvPLive (false);
                }
                PauseTimeHelper.SaveTime ();
                MainCaches.SaveUserCache ();
            }
            else {
                bool runningReady = MainSceneHelper.RunningReadyProccess;
                if (!runningReady) {
                    PvPReadyHelper.ActivatePvPLive (true);
                }
                // On resume nothing more happens while the ready process runs or before the root
                // controller is set up. Otherwise user data is fetched again when
                // PauseTimeHelper.Via(3.0f) returns true.
                if (runningReady || MainSceneHelper.InitedRootController == false) {
                    return;
                }
                if (PauseTimeHelper.Via (3.0f)) {
                    UserManager.Instance.RetrieveUserData (null, true);
                }
            }
        }

        // Destroy
        void OnDestroy () {
            // Clearing Instance lets a later MainScene pass the check in Awake.
            MainCaches.ClearAll ();
			LayerInfo = null;
            Instance = null;
            Resources.UnloadUnusedAssets();
        }
		// Destroy
		public void BackToTitle(TabContent currentTabContent, bool resumeAfterDownload = false) {
			Lock(true);
            // The steps run one after another: the view fades and the controllers are torn down
            // before the restart coroutine runs. The GameObject is destroyed last, which triggers
            // OnDestroy.
            StartCoroutine(Routine.Serial(new IEnumerator[] {
				DestroyView(),
                ApplicationMain.Instance.Restart(currentTabContent, resumeAfterDownload), 
                Routine.Func(() => {
					Destroy (gameObject);
                })
			}));
		}
		// 操作を無効にします
		public void Lock (bool visible = true) {
			// visible is passed for two of LockStage's flags. Unlock releases the same
			// Front2DStage.
			ApplicationUtils.LockStage (CameraHelper.Front2DStage, visible, visible, false);
		}
		// 操作を有効にします
		public void Unlock () {
			ApplicationUtils.UnlockStage (CameraHelper.Front2DStage);
		}    

        // 表示中のスプライト等を手動でDestroyします。
        // ベタ書き回避用
        public IEnumerator DestroyView()
        {
			IsDestroyState = true;
			HardKeyInputService.Instance.UnregisterAllOneShot();
			// はじめに始まる場合はインジケータを非表示のままにする
			if (FirstPlayHelper.RequiredIntro == false) {
				// インジケータを表示中に止まる場合があるので表示する
				ApplicationUtils.ShowIndicator();
			}
            bool wait = true;
            // A full-screen BackgroundView fades in over 0.1 seconds, and the loop checks each
            // frame until the tween completes. After a further 0.1 seconds the controllers are
            // torn down. That teardown also removes this overlay, because all stage children are
            // cleared.
            BackgroundView black_mc = new BackgroundView(1, true);
            CameraHelper.Front2DStage.addChild(black_mc);
            black_mc.FadeIn(null, 0.1f, 0, false, "linear").OnComplete(delegate () {
                wait = false;
            });
            while (wait)
                yield return null;

            // 入力が被るのを防ぐためちょっと待つ
            yield return new WaitForSeconds(0.1f);
            DestroyControllers ();
        }


        void DestroyControllers ()
        {
            // RootController is nulled after it is destroyed, so a later call, such as
            // OnApplicationQuit after DestroyView, skips it. The stage children are removed on
            // every call.
            if (RootController != null)
            {
                RootController.Destroy();
                RootController = null;
            }
            RemoveAllChildren();
        }

        void PlayBGMIfRequired()
        {
            // BGM starts only when none is playing and the first gacha is not pending.
            if (AudioUtils.IsPlayingBGM() == false &&
                FirstPlayHelper.RequiredFirstGacha == false) {
                AudioUtils.PlayBGM("mus014");
            }
        }

        /// <summary>
        /// 背景を追加する
        /// </summary>
        void AddBackground()
        {
            // シングルトンにしているので、一度だけ
            if (mBg_mc != null) {
                return;
            }
            // 背景を追加する
            mBg_mc = new BackgroundView();
            // The main background goes in at index 0 of the background layer, below that layer's
            // other children. A second BackgroundView(1, true) goes at index 0 of the back 2D
            // stage.
            CameraHelper.BgLayer.addChildAt(mBg_mc, 0);
            CameraHelper.Back2DStage.addChildAt(new BackgroundView(1, true), 0);
            // 初プレイ中の場合は背景を非表示にしておく
            if (FirstPlayHelper.RequiredIntro ||
                FirstPlayHelper.RequiredFirstPlay ||
                FirstPlayHelper.RequiredTribeTest ||
                FirstPlayHelper.RequiredHowToBattle ||
                FirstPlayHelper.RequiredFirstGacha)
            {
                HiddenBackground = true;
            }
        }

		//表示ステージに追加されたすべてのゲームオブジェクトを削除
		private void RemoveAllChildren ()
		{
			CameraHelper.Front2DStage.removeAllChildren ();
			CameraHelper.Back2DStage.removeAllChildren ();
			CameraHelper.Foreground2DStage.removeAllChildren ();
		}

        /// <summary>
        /// 初期化に必要なボードのJSONを取得する
        /// </summary>
        void RetrieveBoardJSON()
        {
            BattleBoardJSON.RetrieveJSONIfRequired((errorMessage) => {
                // A non-null errorMessage means the fetch failed. Input is unlocked while the
                // error alert is open, and closing the alert locks input again and repeats the
                // request.
                if (errorMessage != null) {
                    Unlock();
                    BraleZo.ReversiD.Alerts.Alert.Create(CameraHelper.AlertLayer, "エラー", errorMessage, (alert, index) => {
                        Lock(true);
                        RetrieveBoardJSON();
                    }, "閉じる", "sfx_sys005");
                    return;
                }
                AddRootController();
            });
        }

        /// <summary>
        /// RootControllerを追加する
        /// </summary>
        void AddRootController()
        {
            RootController = new RootViewController(CameraHelper.UILayer, () => {
                // Start時の完了コールバッククに後処理が必要な場合に使う
            });
            // 通算ログインチェック等もAppear内でおこなわれる
            RootController.Appear(true, Content.UNKNOWN, null);
            // This call comes after Appear, and the mBg_mc check in AddBackground stops a second
            // background from being added.
            AddBackground();
        }
    }
}
