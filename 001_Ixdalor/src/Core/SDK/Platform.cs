/*
 * Collects app and device facts once per process and prepares the SDK session. It validates the
 * stored app config, sets the server type and URL config, and derives consumer credentials from
 * the decrypted verifier. It then asks the native layer for device data and publishes SDK cookies
 * to the web view. Every read of Instance runs Init, which does the work under a lock until the
 * static initialized flag is set, so a failed attempt is retried on the next read. Failures are
 * logged, and outside production they also show a dialog.
 */
using System;
using System.Collections.Generic;

using Ixdalor.Core.Base.Bridge;
using Ixdalor.Core.Base.Ui;
using Ixdalor.Core.Base.Ui.Mock;
using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Util;
using Ixdalor.Core.Base.Net;
using Ixdalor.Core.SDK;

namespace Ixdalor.Core.SDK
{
    public class Platform
    {
        private Platform()
        {

        }

        // singleton instance.
        private static readonly Platform instance = new Platform();
        /// <summary>
        /// Set only as the last step of _Init, so any exception along the way leaves it false.
        /// IxdalorJsonRpcClient checks it before each call.
        /// </summary>
        internal static bool initialized = false;
        private static Func<string, CommandResult> commandInEditor;

        public string AppId { get; private set; }
        public string DUID { get; private set; }
        public ServerConfig.ServerType CurrentServerType { get; private set; }

        internal string SDKType { get; private set; }
        internal string SdkDuid { get; private set; }
        internal string BundleId { get; private set; }
        internal string BundleVersion { get; private set; }//Bundle version for iOS only. For android, bundle version is not set.
        internal string UserAgent { get; private set; }
        internal string DeviceType { get; private set; }
        internal string Carrier { get; private set; }
        internal string Locale { get; private set; }
        internal string AcceptLang { get; private set; }
        internal string TimeZone { get; private set; }
        internal string DeviceModel { get; private set; }
        internal string Model { get; private set; }
        internal string OSVer { get; private set; }
        internal string SDKCookieDomain { get; private set; }
        internal Dictionary<string, string> SDKCookies { get; private set; }
        public string IDFA  { get; private set; }
        internal string UIID { get; private set; }
        internal string DeviceFamily { get; private set; }

        public static Platform Instance
        {
            get
            {
                instance.Init();
                return instance;
            }
        }


        /**
         * 本番(production)かどうか.
         */
        public bool IsProduction()
        {
            return this.CurrentServerType == ServerConfig.ServerType.production;
        }

        // 外部から使われてはいけない.
        public static void Initialize()
        {
            // Reading Instance here is what triggers initialization; the log line is a side
            // effect.
            MLog.d("Initialize AppId=" + Instance.AppId);
        }

        private void Init()
        {
            try
            {
                _Init();
            }
            catch (Exception e)
            {
                MLog.ex(e);
                MLog.d("CurrentServerType " + this.CurrentServerType);

                // _Init resets CurrentServerType to invalid at its start, so a failure before the
                // server type is parsed counts as non-production and shows the dialog. Once
                // production has been parsed, later failures only log.
                if (!IsProduction())
                {
                    MockDialog.ShowDialog(
                        e.Message + "\nPlease check 'Edit Settings' menu.",
                        400, 100, UnityEngine.Color.red, null, "OK", "Cancel"
                    );
                }
            }
        }

        private void _Init()
        {
            lock (this)
            {
                // Returns at once on every Instance read after the first success.
                if (initialized)
                {
                    return;
                }

                MLog.i("============================== " + Const.SDKIxdalorName + " Initialize");

                // Enable debug log mode.
                MLog.setDebugLogEnabled(EnableDebugMode());
                Runtime.DumpEnv();

                CurrentServerType = ServerConfig.ServerType.invalid;

                AppConfig config = AppConfig.Load();
                if (String.IsNullOrEmpty(config.appId))
                {
                    // All three values are required; an empty appId, server type or verifier
                    // aborts before any property other than CurrentServerType changes.
                    throw new Exception("AppId is not found");
                }
                if (String.IsNullOrEmpty(config.serverType))
                {
                    throw new Exception("ServerType is not found");
                }
                if (String.IsNullOrEmpty(config.verifier))
                {
                    throw new Exception("Verifier is not found");
                }
                CurrentServerType = ServerConfig.getEnvironmentFromString(config.serverType);
                AppId = config.appId;
                // On iOS this is Const.SDKName followed by "-ios". Every other runtime, the editor
                // included, gets "-android".
                SDKType = Const.SDKName + (Runtime.IsIOS() ? "-ios" : "-android");
                DeviceType = Runtime.IsIOS() ? "iosNative" : "androidNative";
                MLog.ifo("ServerType:{0}, AppId:{1}, SDKType:{2}, SDKVersion:{3}, BUILD_HASH:{4}, BUILD_TIME:{5} ",
                    CurrentServerType, AppId, SDKType, Const.SDKVersion, Const.BUILD_HASH, Const.BUILD_TIME);
                URLConfig.initialize(CurrentServerType, 1);

                //Androidの場合　useragentセットする
                if (!Runtime.IsWindowsUnityEditorOrPCPlayer())
                {
                    UserAgent = SDKType + "/" + Const.SDKVersion;
                    HttpClient.DefaultUserAgent = UserAgent;
                    MLog.df("DefaultUserAgent :{0}", HttpClient.DefaultUserAgent);
                }
                // Set keys.
                string ck = "sdk_app_id:" + config.appId;
                string cs = Decrypt.DecryptVerifier(AppConfig.Load().verifier);
                Session.Instance.SetConsumer(ck, cs);
                MLog.vf("consumerKey :{0}", ck);
                MLog.vf("consumerSecret :{0}", String.IsNullOrEmpty(cs) ? String.Empty : "****");
                // Initialize native SDK.
                var dic = getNativeInitData(config.appId, cs, config.useAdvertisingID);

                DUID = DicUtil.GetStr(dic, Name.duid);
                SdkDuid = DicUtil.GetStr(dic, Name.sdkDuid);
                IDFA = DicUtil.GetStr(dic, Name.idfa);
                // UIID is read only on iOS and keeps its default value elsewhere.
                if (Runtime.IsIOS()) {
                    UIID = DicUtil.GetStr(dic, Name.uiid);
                }
                BundleId = DicUtil.GetStr(dic, Name.bundleId);
                BundleVersion = DicUtil.GetStr(dic, Name.bundleVersion).Trim();
                Carrier = DicUtil.GetStr(dic, Name.carrier);
                Locale = DicUtil.GetStr(dic, Name.locale);
                AcceptLang = DicUtil.GetStr(dic, Name.acceptLang);
                TimeZone = DicUtil.GetStr(dic, Name.timeZone);
                DeviceModel = DicUtil.GetStr(dic, Name.deviceModel);
                // On iOS the model comes from Unity's SystemInfo instead of from the native data.
                Model = (Runtime.IsIOS()) ? UnityEngine.SystemInfo.deviceModel : DicUtil.GetStr(dic, Name.model);
                OSVer = DicUtil.GetStr(dic, Name.osVer).Trim();
                DeviceFamily = DicUtil.GetStr(dic, Name.deviceFamily);

                // Set cookies.
                SDKCookieDomain = '.' + URLConfig.SP_WEB_BASE_DOMAIN;
                String type = String.Empty;

                {
                    // This block has no condition, so the prefix is always "AD_". The first three
                    // keys become SP_AD_SDK_TYPE, SP_AD_SDK_GAME_ID and SP_AD_SDK_VERSION, while
                    // the DUID key stays SP_SDK_DUID.
                    type = "AD_";
                }
                
                SDKCookies = new Dictionary<string, string>
                {
                    { "SP_" + type + "SDK_TYPE",    SDKType },
                    { "SP_" + type + "SDK_GAME_ID", config.appId },
                    { "SP_" + type + "SDK_VERSION", Const.SDKVersion },
                    { "SP_"    + "SDK_DUID",        SdkDuid }
                };
                if (Runtime.IsIOS())
                {
                    SDKCookies.Add("SP_SDK_IOS_MODEL_NAME", Model);
                    SDKCookies.Add("SP_SDK_IOS_BUNDLE_VERSION", BundleVersion);
                    SDKCookies.Add("SP_SDK_IOS_TARGET_DEVICE_FAMILY", DeviceFamily);
                }

                WebViewCookie.SetCookies(URLConfig.SP_WEB_BASE_URL, SDKCookieDomain, SDKCookies);

                initialized = true;
            }
        }

        /// <summary>
        /// Runs the native SDK initialize command with the app id, secret, log flags and
        /// advertising-id flag, and returns its JSON result as a dictionary. Any non-zero return
        /// code throws, which fails the whole initialization.
        /// </summary>
        private Dictionary<string, object> getNativeInitData(string appId, string consumerSecret, int useAdvertisingID)
        {
            Command cmdSDKInit = new Command(Name.CmdSDKInitialize);
            cmdSDKInit.AddParam(Name.appId, appId);
            cmdSDKInit.AddParam(Name.consumerSecret, consumerSecret);
            cmdSDKInit.AddParam(Name.debug_log, MLog.isDebugLogEnabled());
            cmdSDKInit.AddParam(Name.verbose_log, MLog.isVerboseLogEnabled());
            cmdSDKInit.AddParam(Name.useAdvertisingID, useAdvertisingID);

            // In the editor the command returns only duid, sdkDuid and a fixed "ja-jp" accept
            // language. The other device properties get whatever DicUtil.GetStr yields for missing
            // keys.
            cmdSDKInit.ExecuteInEditor += commandInEditor ?? (commandInEditor = (String json) =>
            {
                CommandResult cmdRet = new CommandResult();
                Dictionary<String, String> retValue = new Dictionary<String, String>
                {
                    {Name.duid, Runtime.GetDUID()},
                    {Name.sdkDuid, Runtime.GetHashDeviceId()},
                    {Name.acceptLang, "ja-jp"},
                };
                cmdRet.retValue = JSONUtil.Serialize(retValue);
                return cmdRet;
            });

            CommandResult result = cmdSDKInit.Execute();
            if (result.retCode != 0)
            {
                throw new Exception("SDK is not initialized.");
            }

            var retValueDic = JSONUtil.Deserialize(result.retValue);
            DicUtil.Dump(retValueDic);
            return retValueDic;
        }

        private static bool EnableDebugMode()
        {
            // Only whether the resource exists matters; its contents are never read.
            UnityEngine.TextAsset EnableDebugModeFilbe = UnityEngine.Resources.Load(Const.ENABLE_DEBUG_LOG) as UnityEngine.TextAsset;
            if (EnableDebugModeFilbe != null)
            {
                return true;
            }

            return false;
        }
    }
}
