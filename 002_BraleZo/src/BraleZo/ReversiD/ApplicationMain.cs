using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Regex = System.Text.RegularExpressions.Regex;
using SimpleJSON;
using DnSystem.DeAL;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Cache;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Logger;
using BraleZo.ReversiD.Login.Controllers;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Notifications;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.events;
using pumpkin.tweener;
using pumpkin.swf;
using UnityEngine.SceneManagement;

namespace BraleZo.ReversiD
{
    public class ApplicationMain : MonoBehaviour
    {
        // Androidの古い(1.1.0以前の)キャッシュを削除するかどうかのキー
        private static readonly string PREF_KEY_OLD_CACHE_DELETED = "xx_OldCacheDeleted_xx";

        /// <summary>iOSの古い(1.1.0以前の)キャッシュを削除するかどうかのキー</summary>
        private static readonly string PREF_KEY_OLD_CACHE_DELETED_IOS = "xx_OldCacheDeleted_ios_xx";

        private static readonly string PREF_KEY_ANDROID_USE_FILES_DIR = "xx_AndroidUseFilesDir_xx";

        public static ApplicationMain Instance { get; private set; }

        private LoginViewController mLoginViewController = null;
        private DownloadBundleViewController mDownloadBundleController = null;

        private GameObject mMainCamera = null;
        private MovieClipOverlayCameraBehaviour mUniSWFCamera = null;
        private Stage mStage = null;
        private DisplayObjectContainer mContainer = null;

        private bool mResumeAfterDownload = false;

        [SerializeField]
        private TrickTouchDetector mTrickTouchDetector = null;

        // Essential
        [SerializeField]
        private KerningParameters kerningParameters = null;

        [SerializeField]
        private KerningParameters kerningParametersItalic = null;

        private bool mIsDisplayContactId = true;


        private void Awake()
        {
            FoxLogger.SendStartSession();

            Instance = this;
            GameObject.DontDestroyOnLoad(gameObject);

            ApplicationSettings.UpdateSubDomainString();

            FPSManager.ChangeFPS(FPS.LOW);

            LocalNotificationHelper.Init();
            InitOSSetting();

            RegisterAppAPICriticalEvents();

            // Essential.
            BitmapFontDisplay.SetKerningParameters(kerningParameters, kerningParametersItalic);
        }


        private IEnumerator Start()
        {
            // I don't know why need to this code, but according to this, setting resolution may not work well.
            Screen.fullScreen = false;

            // Android端末の場合に、ウィンドウのリサイズでサウンドの音が大きくなるバグを回避
            yield return new WaitForFrames(5);
            LayoutUtils.InitScreenResolution();

            yield return new WaitForFrames(5);
            LayoutUtils.SetUp();

            InitStage();

            UIButtonCallback.SetDragDistance();

            yield return StartCoroutine(SetupAssetManagers()); DeleteiOSOldCache();
            // maintain order.

            yield return StartCoroutine(DeleteOldCache());
            yield return StartCoroutine(SetupEmbedAssetBundles());

            InitTTFFontCacheManager();

            MaterialManager.Initialize();

            if (!ValidateSecure())
            {
                yield break;
            }

            RegisterNotification();
        }

        void OnApplicationQuit()
        {
        }

        void OnApplicationPause(bool pause)
        {
            // 端末ロック時もしくは遷移時の動き
            ApplicationUtils.Resume(pause);

            if (!pause)
            {
                // 遷移後

                UserManager.Instance.UnregisterLocalNotifications();

                // プッシュ通知の登録状態確認
                PushNotificationHelper.CheckEnabledNotification();
                PushNotificationHelper.CheckRegistrationStatus();

                if (UserManager.Instance.User.UserId > 0)
                {
                    AdLogger.SendResume(UserManager.Instance.User.UserId.ToString());
                }
            }
            else
            {
                // 遷移時

                UserManager.Instance.RegisterLocalNotifications();
                UserPrefs.Save();
            }
        }

        void OnEnable()
        {
            // スクリプトで着脱すると、load時にSingletonが走らないので、static dataのロードに失敗する
            // 仕方ないのでここで着脱
            if (StaticData.Instance.EnabledDebugMode)
            {
                gameObject.AddComponent<ErrorLogger>();
            }
        }


        private static string m_PersistentDataPath = null;

        /// <summary>
        /// persistentDataPath。アクセスできない場合はfilesDirを返す。
        /// </summary>
        public static string PersistentDataPath
        {
            get
            {
                if (m_PersistentDataPath != null)
                {
                    return m_PersistentDataPath;
                }

                // 直前PlayerPrefsにAndroidの以下のフォルダのパスを返すフラグがある場合は、最初からそれを使う
                if (PlayerPrefs.GetInt(PREF_KEY_ANDROID_USE_FILES_DIR, 0) == 1)
                {
                    m_PersistentDataPath = GetAndroidFileDirectory();
                    return m_PersistentDataPath;
                }


                // 通常のパスを取得試行。
                m_PersistentDataPath = Application.persistentDataPath;

                // persistentDataPathにアクセスできるかどうかチェック
                // アクセスできない場合は一時的にfilesDirを使用する
                string checkDirPath = Path.Combine(m_PersistentDataPath, "access_enable");
                try
                {
                    if (Directory.Exists(checkDirPath))
                    {
                        Directory.Delete(checkDirPath, true);
                    }
                    else
                    {
                        Directory.CreateDirectory(checkDirPath);
                    }
                }
                catch
                {
                    //	persistentDataPathにアクセスできない場合はfilesDirを使う
                    m_PersistentDataPath = GetAndroidFileDirectory();
                }

                return m_PersistentDataPath;
            }
        }

        private static string GetAndroidFileDirectory()
        {
            string filesDir = null;
            using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    using (AndroidJavaObject dir = obj_Activity.Call<AndroidJavaObject>("getFilesDir"))
                    {
                        filesDir = dir.Call<string>("getCanonicalPath");
                    }
                }
            }
            return filesDir;
        }

        public IEnumerator Restart(TabContent tabContent, bool resumeAfterDownload)
        {
            LockStage();

            mResumeAfterDownload = resumeAfterDownload;

            BattleNavigationHelper.ResetBattleJustBefore();

            // Play後Restart時に、まだSE流れているとUIも流れないし少し変だったので入れた
            yield return AssetOperationManager.WaitForOperation(AudioUtils.StopBGM());

            ApplicationSettings.IsStartedChangeDeviceFlow = false;
            ApplicationSettings.StartedTabContent = mResumeAfterDownload ? tabContent : TabContent.PVP_BATTLE;

            yield return AudioManager.TearDown();

            EnableUniSWFCamera(true);

            RetrieveStaticData();
        }

        public void Quit()
        {
            StartCoroutine(QuitRoutine());
        }

        private IEnumerator QuitRoutine()
        {
            UserManager.Instance.RegisterLocalNotifications();

            EnableUniSWFCamera(false);

            yield return AudioManager.TearDown();

            Application.Quit();
        }

        public void FadeInWhiteOverlay(float time, Action completeCallback, bool useLoading = false)
        {
            EnableUniSWFCamera(true);

            var overlay_mc = mStage.userData as BackgroundView;
            if (overlay_mc == null)
            {
                overlay_mc = new BackgroundView(BackgroundStyle.WHITE, 1.0f, true);
                mStage.userData = overlay_mc;
                overlay_mc.alpha = 0.0f;
            }

            mStage.addChild(overlay_mc);

            overlay_mc.FadeIn(overlay_mc, time, 0.0f, true, "linear").OnComplete(
                () =>
                {
                    if (useLoading)
                    {
                        NativeIndicatorUtils.AppearBlack();
                    }
                    if (completeCallback != null)
                    {
                        completeCallback();
                    }
                }
            );
        }

        public void FadeOutWhiteOverlay(float time, Action completeCallback)
        {
            var overlay_mc = mStage.userData as BackgroundView;
            if (overlay_mc == null)
            {
                EnableUniSWFCamera(false);
                completeCallback();
                return;
            }

            overlay_mc.FadeOut(overlay_mc, time, 0.0f, true, "linear").OnComplete(
                () =>
                {
                    EnableUniSWFCamera(false);

                    overlay_mc.Destroy();

                    mStage.removeChild(overlay_mc);
                    mStage.userData = null;

                    if (completeCallback != null)
                    {
                        completeCallback();
                    }
                }
            );

            mStage.addChild(overlay_mc);
            mStage.userData = overlay_mc;
        }

        public void ShowLoading()
        {
            EnableUniSWFCamera(true);
            ApplicationUtils.LockStage(mStage, true, true, false);
        }

        public void HideLoading()
        {
            EnableUniSWFCamera(false);
            ApplicationUtils.UnlockStage(mStage);
        }

        public void ShowErrorReportAlert(string info, string mailBody)
        {
            if (!StaticData.Instance.EnabledDebugMode)
            {
                Debug.LogError("デバッグモードではありません。\n\t\t\t\t" +
                                       "ErrorLoggerがAddされいている可能性があります.");
                return;
            }

            EnableUniSWFCamera(true);

            AlertsFactory.CreateErrorReport(mStage, info, mailBody,
                (IAlert sender, int index) =>
                {
                    EnableUniSWFCamera(false);
                }
            );
        }

        /**
         * OS設定
         */
        private void InitOSSetting()
        {
        }

        /**
         * スクリーン初期化
         */
        private void InitStage()
        {
            mMainCamera = GameObject.FindGameObjectWithTag("ApplicationMain2DCamera");
            GameObject.DontDestroyOnLoad(mMainCamera);

            mUniSWFCamera = mMainCamera.GetComponent<MovieClipOverlayCameraBehaviour>();
            mStage = mUniSWFCamera.stage;

            mContainer = new DisplayObjectContainer();
            mStage.addChild(mContainer);
        }

        private void RegisterNotification()
        {
            LockStage();

            ApplicationUtils.SetProgressOnLockStage(1);

            PushNotificationHelper.RetrievePushToken(
                (string deviceToken) =>
                {
                    ApplicationUtils.SetProgressOnLockStage(6);

                    RetrieveStaticData();
                },
                (string errorMessage) =>
                {
                    ApplicationUtils.SetProgressOnLockStage(7);

                    UnlockStage();

                    DeviceSetting.EnabledPushNotification = false;

                    if (errorMessage == null)
                    {
                        RetrieveStaticData();
                        return;
                    }

                    AlertsFactory.CreatePushTokenFailure(mStage, errorMessage,
                        (IAlert alert, int index) =>
                        {
                            RetrieveStaticData();
                        }
                    );
                }
            );

            ApplicationUtils.SetProgressOnLockStage(4);
        }

        private IEnumerator SetupAssetManagers()
        {
            string sceneName = "AssetManagers";
            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

            Scene loadedScene = SceneManager.GetSceneByName(sceneName);
            GameObject root = loadedScene.GetRootGameObjects()[0];
            GameObject.DontDestroyOnLoad(root);

            SceneManager.UnloadScene(sceneName);
        }

        // iOSは1.1.0以前をリリースしていない改修
        private void DeleteiOSOldCache()
        {
            if (PlayerPrefs.GetInt(PREF_KEY_OLD_CACHE_DELETED_IOS, 0) == 1)
            {
                return;
            }
        }

        private IEnumerator DeleteOldCache()
        {
            Debug.Log("########" + PlayerPrefs.GetString("UUID", string.Empty));

            if (PlayerPrefs.GetInt(PREF_KEY_OLD_CACHE_DELETED, 0) == 1 ||
                    PlayerPrefs.GetString("UUID", string.Empty) == string.Empty)
            {
                PlayerPrefs.SetInt(PREF_KEY_OLD_CACHE_DELETED, 1);
                yield break;
            }

            ShowAndroidLoadingIndicator();

            using (AndroidJavaClass plugin = new AndroidJavaClass("evdemex.CacheFileManagePlugin"))
            {
                plugin.CallStatic("deleteOldCacheFiles", false);
            }

            string path = Path.Combine(PersistentDataPath, "audio/deal/");
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }

            PlayerPrefs.SetInt(PREF_KEY_OLD_CACHE_DELETED, 1);

            using (AndroidJavaClass androidNativePlugin = new AndroidJavaClass("evdemex.reversi.reversiindicator.ActivityIndicator"))
            {
                androidNativePlugin.CallStatic("hide");
            }

            yield return null;
        }

        private IEnumerator SetupEmbedAssetBundles()
        {
            string[] activeVariants = new string[1];

            if (Application.platform == RuntimePlatform.Android &&
                    Regex.IsMatch(SystemInfo.graphicsDeviceName, "(Adreno|Imageon)"))
            {
                activeVariants[0] = "atc8";
            }
            else
            {
                activeVariants[0] = "dxt5";
            }

            AssetBundleManager.ActiveVariants = activeVariants;

            yield return StartCoroutine(AssetBundleManager.InitializeForEmbedAssets());

            yield return LinkageSWF.LoadSwfs(LinkageSWF.EMBED_ASSETS,
                                             LinkageSWF.EMBED_ALERT,
                                             LinkageSWF.EMBED_DOWNLOAD_HINT);

            // プロジェクトデータを読み込むとインターネット接続ダイアログが表示されるので、合わせてダウンロード通知SWFを読み込む
            bool isOpening = FirstPlayHelper.Status == FirstPlayStatus.INTRO;
            if (isOpening)
            {
                yield return LinkageSWF.LoadSwf(LinkageSWF.EMBED_AUDIO_NOTICE);
            }
        }

        private void CheckExperimentalFeature()
        {
            UnityTTFBitmapTextField.enableRequestCharactersInTexturePerFrame =
                    !StaticData.Instance.ExperimentalFeature.Contains("uniSWFFontWorkAround");
        }

        private void RetrieveStaticData()
        {
            LockStage();

            ApplicationUtils.SetProgressOnLockStage(10);

            GetStaticDataAPI getStaticDataAPI = new GetStaticDataAPI();
            getStaticDataAPI.RegisterCallback(
                    (AppAPI sender, JSONNode node) =>
                    {
                        StaticData.Instance.RegisterStaticData(node);

                        if (HasDiffSubDomain())
                        {
                            ApplicationSettings.ApiSubDomain = StaticData.Instance.ApiSubDomain;
                            ApplicationSettings.MatchSubDomain = StaticData.Instance.MatchSubDomain;
                            ApplicationSettings.ExtSubDomain = StaticData.Instance.ExtSubDomain;

                            ApplicationSettings.UpdateAPIModeInstance();

                            RetrieveStaticData();
                            ApplicationUtils.SetProgressOnLockStage(15);
                        }
                        else
                        {
                            ApplicationUtils.SetProgressOnLockStage(20);

                            CheckExperimentalFeature();
                            CheckRemainingStorage();
                        }
                    },
                    (AppAPI sender, APIError apiError) =>
                    {
                        ApplicationUtils.SetProgressOnLockStage(13);

                        UnlockStage();

                        AlertsFactory.CreateAPIError(mStage, apiError,
                            (IAlert alert, int index) =>
                            {
                                RetrieveStaticData();
                            },
                            "リトライ"
                        );
                    }
            );

            getStaticDataAPI.Send();
        }

        private bool HasDiffSubDomain()
        {
            return StaticData.Instance.ApiSubDomain != ApplicationSettings.ApiSubDomain ||
                    StaticData.Instance.MatchSubDomain != ApplicationSettings.MatchSubDomain ||
                    StaticData.Instance.ExtSubDomain != ApplicationSettings.ExtSubDomain;
        }

        private void CheckRemainingStorage()
        {
            ApplicationUtils.SetProgressOnLockStage(30);

            bool enough = StorageChecker.CheckRemainingStorage();

            if (enough)
            {
                ApplicationUtils.SetProgressOnLockStage(36);

                // ロゴムービー再生中に進めることにしました

                StartCoroutine(SetupAssetBundles());
            }
            else
            {
                ApplicationUtils.SetProgressOnLockStage(33);

                UnlockStage();

                AlertsFactory.CreateShortStorage(mStage,
                    (IAlert sender, int index) =>
                    {
                        Quit();
                    }
                );
            }
        }

        private void HideAndroidLoadingIndicator()
        {
#if UNITY_ANDROID

            using (AndroidJavaClass androidNativePlugin = new AndroidJavaClass("evdemex.reversi.reversiindicator.ActivityIndicator"))
            {
                androidNativePlugin.CallStatic("hide");
            }
#endif
        }

        private void ShowAndroidLoadingIndicator()
        {
#if UNITY_ANDROID

            using (AndroidJavaClass androidNativePlugin = new AndroidJavaClass("evdemex.reversi.reversiindicator.ActivityIndicator"))
            {
                androidNativePlugin.CallStatic("show");

            }
#endif
        }

        /**
         * キャッシュ参照権限エラー回数
         */
        private int assetBundleUnauthAccessRetryCount = 0;
        /**
         * アセットバンドルのキャッシュのセットアップでエラー
         */
        private void OnAssetBundleCacheInitializeError(CacheErrorType initializeError)
        {
            HideAndroidLoadingIndicator();

            if (initializeError == CacheErrorType.NORMAL)
            {
                AlertsFactory.CreateAssetBundleError(mStage, retryLevel: 0, progress: ApplicationUtils.LastProgress,
                    callback: (IAlert alert, int index) =>
                    {
                        StartCoroutine(SetupAssetBundles());
                    }
                );
            }
            else
            {
                AlertsFactory.CreateAssetBundleError(mStage, retryLevel: assetBundleUnauthAccessRetryCount + 1, progress: ApplicationUtils.LastProgress,
                    callback: (IAlert alert, int index) =>
                    {
                        OnRetryInitialCacheSetupPushed(alert.IsSelectPositive);
                    }
                );
            }
        }

        private void OnRetryInitialCacheSetupPushed(bool isSelectPositive)
        {
            ShowAndroidLoadingIndicator();

            if (assetBundleUnauthAccessRetryCount == 0)
            {
                assetBundleUnauthAccessRetryCount++;
                ChangePermission();

                StartCoroutine(SetupAssetBundles());
            }
            else if (assetBundleUnauthAccessRetryCount == 1)
            {
                ForceDeleteAllCacheFiles();
                AssetBundleCacheManager.CleanCache();

                assetBundleUnauthAccessRetryCount++;

                StartCoroutine(SetupAssetBundles());
            }
            else if (assetBundleUnauthAccessRetryCount == 2)
            {
                assetBundleUnauthAccessRetryCount++;

                ChangePersistentDataPathToFilesDir();

                StartCoroutine(SetupAssetBundles());
            }
            else if (assetBundleUnauthAccessRetryCount >= 3)
            {
                // お問い合わせ
                if (isSelectPositive)
                {
                    ApplicationUtils.OpenMailAppForContact(UserPrefs.UserId, null);
                }
                else
                {
                    // 終了
                    Quit();
                }
            }
        }

        /// <summary> 権限を変更 </summary>
        private void ChangePermission()
        {
            using (AndroidJavaClass plugin = new AndroidJavaClass("evdemex.CacheFileManagePlugin"))
            {
                plugin.CallStatic("permissionChange", false);
            }
            m_PersistentDataPath = null;
            AssetBundleCacheManager.ClearOnMemoryAssetBundleCacheVersions();
        }

        private void ForceDeleteAllCacheFiles()
        {
            using (AndroidJavaClass plugin = new AndroidJavaClass("evdemex.CacheFileManagePlugin"))
            {
                plugin.CallStatic("deleteAllCacheFiles", false);
            }
        }

        private bool ChangePersistentDataPathToFilesDir()
        {
            string filesDir = GetAndroidFileDirectory();

            string curDir = Path.GetFullPath(PersistentDataPath);
            if (curDir != filesDir)
            {
                // 存在しないパスになるのでキャッシュを削除
                AssetBundleCacheManager.CleanCache();
                // dataPath変更に関わらずtargetDirをfilesDirにする
                PlayerPrefs.SetInt(PREF_KEY_ANDROID_USE_FILES_DIR, 1);
                // nullでstatic dataを初期化
                m_PersistentDataPath = null;
                return true;
            }
            return false;
        }

        private void OnDownloadManifestError(string error)
        {
            HideAndroidLoadingIndicator();

            if (error.StartsWith("__unauth_access__"))
            {
                AlertsFactory.CreateAssetBundleError(mStage, assetBundleUnauthAccessRetryCount + 1, ApplicationUtils.LastProgress,
                    (IAlert alert, int index) =>
                    {
                        OnRetryInitialCacheSetupPushed(alert.IsSelectPositive);
                    }
                );
            }
            else
            {
                AlertsFactory.CreateAssetBundleError(mStage, 0, ApplicationUtils.LastProgress,
                    (IAlert alert, int index) =>
                    {
                        StartCoroutine(SetupAssetBundles());
                    }
                );
            }
        }

        private IEnumerator SetupAssetBundles()
        {
            if (mTrickTouchDetector != null)
            {
                bool enterCacheClearFlow = mTrickTouchDetector.IsTrickTouched;

                Destroy(mTrickTouchDetector.gameObject);
                mTrickTouchDetector = null;

                if (enterCacheClearFlow)
                {
                    yield return StartCoroutine(CacheClearController.StartClearAll(mStage));
                }

                LockStage();
                Input.multiTouchEnabled = false;
            }

            ApplicationUtils.SetProgressOnLockStage(40);


            CacheErrorType initializeError = CacheErrorType.NONE;
            yield return StartCoroutine(AssetBundleCacheManager.Initialize(
                    (CacheErrorType result) =>
                    {
                        initializeError = result;
                    }
                )
            );

            if (initializeError != CacheErrorType.NONE)
            {
                ApplicationUtils.SetProgressOnLockStage(59);

                OnAssetBundleCacheInitializeError(initializeError);
                yield break;
            }

            AssetBundleManager.SetAssetBundleBaseDownloadingURL(StaticData.Instance.AssetBundlePath);

            ApplicationUtils.SetProgressOnLockStage(60);

            // ローカルモードの場合、指定されたアセットバージョンはリモートのパスに含まれてしまうので無視する。
            string assetVersion =
            ApplicationSettings.AssetServerType != AssetServerType.LOCAL ? StaticData.Instance.AssetBundleVersion : null;
            AssetBundleLoadAssetOperation request = AssetBundleManager.Initialize(assetVersion);
            yield return request;

            if (request.error != null)
            {
                ApplicationUtils.SetProgressOnLockStage(62);

                OnDownloadManifestError(request.error);
                yield break;
            }

            // 動画取得で使う期限のセットアップ
            ApplicationUtils.SetProgressOnLockStage(68);
            yield return StartCoroutine(AssetBundleManager.InitializeExpirationSettings());

            ApplicationUtils.SetProgressOnLockStage(72);

            StartCoroutine(SetupAudio());
        }


        private IEnumerator SetupAudio()
        {
            bool hasNetworkError = false;
            yield return StartCoroutine(AudioManager.Initialize(() =>
            {
                hasNetworkError = true;
            }));

            if (hasNetworkError)
            {
                AlertsFactory.CreateAssetBundleError(mStage, retryLevel: 0, progress: ApplicationUtils.LastProgress,
                    callback: (IAlert alert, int index) =>
                    {
                        StartCoroutine(SetupAudio());
                    }
                );
                yield break;
            }

            ApplicationUtils.SetProgressOnLockStage(90);

            AudioSetupProjectOperation downloadRequest = AudioManager.SetupDownloadProjectAsync();
            yield return downloadRequest;
            if (downloadRequest.error != null)
            {
                ApplicationUtils.SetProgressOnLockStage(93);

                AlertsFactory.CreateDeALInitializeError(mStage, downloadRequest.error,
                        (IAlert alert, int index) =>
                        {
                            Quit();
                        }
                );
                yield break;
            }

            ApplicationUtils.SetProgressOnLockStage(97);

            // プロジェクト読み込みが終わってから戦闘画面で必要なバンクもロードしておく
            yield return AudioUtils.LoadBank(AudioBankType.EMBED_LOGIN);

            AudioUtils.MuteSE(!DeviceSetting.EnabledSE);
            AudioUtils.MuteBGM(!DeviceSetting.EnabledBGM);
            AudioUtils.PlayBGM("mus012");

            ApplicationUtils.SetProgressOnLockStage(100);

            AddLoginViewController();
        }

        private void AddLoginViewController()
        {
            if (mLoginViewController != null)
            {
                throw new Exception("LoginViewController already exists.");
            }

            UnlockStage();

            HardKeyInputService.Instance.RegisterBackEvent(OnHardKeyBackEvent);

            var banners = StaticData.Instance.GetActiveBanners();

            mLoginViewController = new LoginViewController(mContainer, banners,
                () =>
                {
                    ReadyDownloadAssetBundles(banners);

                    PushNotificationHelper.CheckForNotifications();

                    LocalNotificationHelper.UnregisterAll();

                    StartCoroutine(TitleCall());
                }
            );

            if (mResumeAfterDownload)
            {
                mLoginViewController.SelectStart();
            }
        }

        private IEnumerator TitleCall()
        {
            if (FirstPlayHelper.Status != FirstPlayStatus.COMPLETED)
                yield break;

            var eventName = StaticData.Instance.GetTitleCallEventName();
            if (eventName == null)
                yield break;

            var request = AudioUtils.LoadTitleCall(eventName);
            yield return request;

            if (request.error != null)
            {
                Debug.LogWarning("タイトルコールのロードに失敗しました " + eventName);
                yield break;
            }
            var titleCallEvent = AudioUtils.PlayTitleCall(eventName);

            yield return new WaitWhile(() => { return AudioManager.IsPlaying(titleCallEvent); });
            AudioUtils.UnloadTitleCall(eventName);
        }

        private void OnHardKeyBackEvent(object sender, HardKeyBackEventArgs args)
        {
            if (LockedStage || Alert.IsActive || WebViewController.Existed)
            {
                return;
            }

            this.ShowQuitAlert();
        }

        private void ShowQuitAlert()
        {
            AlertsFactory.CreateConfirmAppQuit(mStage, "逆転オセロニア",
                (IAlert alert, int index) =>
                {
                    if (alert.IsSelectPositive)
                    {
                        Instance.Quit();
                    }
                }
            );
        }

        private void InitTTFFontCacheManager()
        {
            TTFFontCacheManager.Instance.Initialize(mStage);

            AlertDefinition.GetAllTitleString().ForEach(s =>
              TTFFontCacheManager.Instance.Register(s,
                  ReversidText.FONT_MINCYO, 58,
                  TTFFontCacheManager.SceneKey.ALERT)
            );

            AlertDefinition.GetAllMessageString().ForEach(s =>
              TTFFontCacheManager.Instance.Register(s,
                  ReversidText.FONT_GOTHIC, 42,
                  TTFFontCacheManager.SceneKey.ALERT)
            );

            AlertDefinition.GetAllLabelString().ForEach(s =>
              TTFFontCacheManager.Instance.Register(s,
                  ReversidText.FONT_MINCYO, 44,
                  TTFFontCacheManager.SceneKey.ALERT)
            );
        }

        private void ReadyDownloadAssetBundles(List<JSONNode> banners)
        {
            HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);

            if (ApplicationSettings.AppMode == AppMode.DEVELOPMENT)
            {
                UserPrefs.DebugUserId = UserManager.Instance.Session.UserId + string.Empty;
            }

            // FirstBootAPIをPlayするだけ先に発行
            AdLogger.SendLaunch(UserManager.Instance.User.UserId.ToString(), () =>
            {
                FirstPlayHelper.Log(FirstPlayLogId.APP_START, null, null);

                if (FirstPlayHelper.Status == FirstPlayStatus.INTRO_BATTLE ||
                    FirstPlayHelper.Status == FirstPlayStatus.TRIBE_TEST)
                {
                    LoadNextScene();
                }
                else
                {
                    DownloadAssetBundles(banners);
                }
            });
        }

        private void OnAudioBankStatusError(string errorBankName, List<JSONNode> banners)
        {
            mDownloadBundleController.StopDownloadAssetBundles();

            AlertsFactory.CreateAudioBankStatusError(mStage, errorBankName,
                (IAlert sender, int index) =>
                {
                    DestroyDownloadViewController();
                    DownloadAssetBundles(banners);
                }
            );
        }

        private void OnDownloadAssetBundlesError(string error, List<JSONNode> banners)
        {
            mDownloadBundleController.StopDownloadAssetBundles();
            HideAndroidLoadingIndicator();

            if (!string.IsNullOrEmpty(error) && error.StartsWith("__unauth_access__"))
            {
                AlertsFactory.CreateAssetBundleError(mStage, assetBundleUnauthAccessRetryCount + 1, ApplicationUtils.LastProgress,
                    (alert, index) =>
                    {
                        DestroyDownloadViewController();
                        OnRetryDownloadPushed(banners, alert.IsSelectPositive);
                    }
                );
            }
            else
            {
                AlertsFactory.CreateAssetBundleError(mStage, 0, ApplicationUtils.LastProgress,
                    (alert, index) =>
                    {
                        DestroyDownloadViewController();
                        DownloadAssetBundles(banners);
                    }
                );
            }
        }

        private void OnRetryDownloadPushed(List<JSONNode> banners, bool isSelectPositive)
        {
            ShowAndroidLoadingIndicator();

            if (this.assetBundleUnauthAccessRetryCount == 0)
            {
                this.assetBundleUnauthAccessRetryCount++;
                ChangePermission();

                StartCoroutine(SetupAssetBundles());
            }
            else if (this.assetBundleUnauthAccessRetryCount == 1)
            {
                ForceDeleteAllCacheFiles();
                AssetBundleCacheManager.CleanCache();

                this.assetBundleUnauthAccessRetryCount++;

                StartCoroutine(SetupAssetBundles());
            }
            else if (this.assetBundleUnauthAccessRetryCount == 2)
            {
                this.assetBundleUnauthAccessRetryCount++;

                ChangePersistentDataPathToFilesDir();

                StartCoroutine(SetupAssetBundles());
            }
            else if (this.assetBundleUnauthAccessRetryCount >= 3)
            {
                // お問い合わせ
                if (isSelectPositive)
                {
                    ApplicationUtils.OpenMailAppForContact(UserPrefs.UserId, null);
                }
                else
                {
                    // 終了
                    Quit();
                }
            }
        }

        private void DownloadAssetBundles(List<JSONNode> banners)
        {
            bool isDownloadAssetBundles = banners != null && banners.Count > 0;

            // 遷移は終わっているので、ロック解除
            UnlockStage();

            bool isOpening = FirstPlayHelper.Status == FirstPlayStatus.INTRO;
            if (isOpening)
            {
                AdLogger.SendStartDownloadBundle();
            }
            mDownloadBundleController = new DownloadBundleViewController(mContainer, isDownloadAssetBundles, isOpening,
                () =>
                {
                    if (!isOpening)
                    {
                        AudioUtils.PlayBGM("mus014");
                    }
                    LoadNextScene();
                },
                (error, cacheErrorType) =>
                {
                    if (cacheErrorType == CacheErrorType.AUDIOBANK_STATUS)
                    {
                        OnAudioBankStatusError(error, banners);
                    }
                    else
                    {
                        OnDownloadAssetBundlesError(error, banners);
                    }
                }
            );

            mDownloadBundleController.StartDownloadAssetBundles();

            // DownloadParameterのバンドルのダウンロード画面が表示されている時は、バナーを下に下げる
            if (isDownloadAssetBundles)
            {
                float bannerY = mDownloadBundleController.DonwloadPlateHeight;
                mLoginViewController.AdjustBannerY(bannerY);
            }
        }

        private void DestroyLoginViewController()
        {
            if (mLoginViewController != null)
            {
                mLoginViewController.Destroy();
                mLoginViewController = null;
            }
        }

        private void DestroyDownloadViewController()
        {
            if (mDownloadBundleController != null)
            {
                // 遷移前にアンロードしているので、TabBarControllerでアンロードされないようにここでアンロードしておく
                if (mDownloadBundleController.IsOpening)
                {
                    LinkageSWF.UnloadSwf(LinkageSWF.EMBED_AUDIO_NOTICE, true);
                }
                mDownloadBundleController.Destroy();
                mDownloadBundleController = null;
            }
        }

        private void DestroyViewControllers()
        {
            DestroyLoginViewController();
            DestroyDownloadViewController();
        }

        private void LoadNextScene()
        {
            mIsDisplayContactId = false;

            DestroyViewControllers();

            UnlockStage();
            EnableUniSWFCamera(false);

            ApplicationScene nextScene = ApplicationScene.Main;
            SceneManager.LoadScene(nextScene.ToString());
        }

        private void EnableUniSWFCamera(bool yes)
        {
            mUniSWFCamera.enabled = yes;
        }


        private void RegisterAppAPICriticalEvents()
        {
            AppAPI.AccountBanEvent += (sender, e) =>
            {
                EnableUniSWFCamera(true);
                ApplicationUtils.HideIndicator();
                CameraHelper.EnableAllTouch(false);

                AlertsFactory.CreateAccountBan(mStage, e.APIError,
                    (IAlert alert, int index) =>
                    {
                        if (alert.IsSelectPositive)
                        {
                            ApplicationUtils.OpenMailAppForContact(e.APIError.UserId, null);
                        }

                        Quit();
                    }
                );
            };

            AppAPI.AppMaintenanceEvent += (sender, e) =>
            {
                EnableUniSWFCamera(true);
                ApplicationUtils.HideIndicator();
                CameraHelper.EnableAllTouch(false);

                AlertsFactory.CreateMaintenance(mStage, e.APIError,
                    (IAlert alert, int index) =>
                    {
                        Quit();
                    }
                );
            };

            AppAPI.SessionInvalidEvent += (sender, e) =>
            {
                EnableUniSWFCamera(true);
                ApplicationUtils.HideIndicator();
                CameraHelper.EnableAllTouch(false);

                AlertsFactory.CreateSessionInvalid(mStage, e.APIError,
                    (IAlert alert, int index) =>
                    {
                        Quit();
                    }
                );
            };

            AppAPI.AppUpdateEvent += (sender, e) =>
            {
                // 決定を選択した場合、処理前の状態に戻す
                bool enabled = mMainCamera.activeSelf;

                EnableUniSWFCamera(true);
                ApplicationUtils.HideIndicator();
                CameraHelper.EnableAllTouch(false);

                if (e.IsForceUpdate)
                {
                    AlertsFactory.CreateAppUpdateForce(mStage, e.IsFirstOfficialUpdate,
                        (IAlert alert, int index) =>
                        {
                            Application.OpenURL(StaticData.Instance.StoreURL);
                            Quit();
                        }
                    );
                }
                else
                {
                    AlertsFactory.CreateAppUpdateManual(mStage, e.IsFirstOfficialUpdate,
                        (IAlert alert, int index) =>
                        {
                            if (alert.IsSelectPositive)
                            {
                                Application.OpenURL(StaticData.Instance.StoreURL);
                                Quit();
                            }
                            else
                            {
                                e.ContinueCallback();

                                // コールバックをそのまま呼ぶと黒背景が消して表示になるので、処理前の状態に戻しておく
                                EnableUniSWFCamera(enabled);
                            }
                        }
                    );
                }
            };

            AppAPI.SakashoTokenOtherIdEvent += (object sender, APISakashoTokenOtherIdEventArgs e) =>
            {
                EnableUniSWFCamera(true);
                ApplicationUtils.HideIndicator();
                CameraHelper.EnableAllTouch(false);

                AlertsFactory.CreateMismatchPlayerId(mStage, e.APIError);
            };
        }


        private void LockStage()
        {
            ApplicationUtils.LockStage(mStage, true, true,
                    mIsDisplayContactId);
        }

        private void UnlockStage()
        {
            ApplicationUtils.UnlockStage(mStage);
        }

        private bool LockedStage
        {
            get
            {
                return ApplicationUtils.LockedStage(mStage);
            }
        }

        private bool ValidateSecure()
        {
            SecureLibPlugin.DenyDebuggerAttach();
            
            SecureLibPlugin.InsecureReason reason = SecureLibPlugin.Validate();

            if (reason != 0)
            {
                Debug.LogError("チートユーザーとして検知.\n" + reason);

                Alert.Create(mStage,
                    "エラー",
                    "許可されていないモードで\nゲームが起動されました。\n\n[ErrorCode:" + (int)reason + "]",
                    "お問い合わせ", "終了",
                    (IAlert alert, int index) =>
                    {
                        if (alert.IsSelectPositive)
                        {
                            ApplicationUtils.OpenMailAppForContact(UserPrefs.UserId, "insecure");
                        }
                        Quit();
                    },
                    "sfx_sys005");

                return false;
            }

            return true;
        }
    }
}
