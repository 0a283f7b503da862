/*
 * Holds the app id, server type, verifier and the two 0/1 flags. They are read once from an XML
 * asset and cached in a shared instance. Load returns the cached instance, creating it on first
 * use from the asset, or from the field defaults when the asset yields nothing. ReLoad drops the
 * cache so the next read parses the asset again. Save writes new values into the cached instance,
 * copies them into a separate backup object and serializes the instance back to the asset, all
 * under one lock.
 */
using System;

using Ixdalor.Core.Base.Util;
using Ixdalor.Core.Base.Common;

namespace Ixdalor.Core.SDK
{
    public class AppConfig
    {
        private static string CONFIG_NAME = "Settings/bridafen_app_config";
        /// <summary>
        /// A separate object from the instance; its setter copies field by field, so it never
        /// aliases the cached config.
        /// </summary>
        private static AppConfig backup = new AppConfig();
        private static AppConfig instance = null;
        private static readonly object syncLock = new System.Object();

        private static AppConfig Backup
        {
            get
            {
                return backup;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                AppConfig.backup.appId = value.appId;
                AppConfig.backup.serverType = value.serverType;
                AppConfig.backup.verifier = value.verifier;
                AppConfig.backup.useIDFA = value.useIDFA;
                AppConfig.backup.useAdvertisingID = value.useAdvertisingID;
            }
        }

        /// <summary>
        /// Creates the instance lazily under syncLock. Save takes the same lock first, which works
        /// because Monitor locks are reentrant on the same thread.
        /// </summary>
        private static AppConfig Instance
        {
            get
            {
                lock (syncLock)
                {
                    if (instance == null)
                    {
                        instance = SerializeXmlUtil.LoadFromAssets(CONFIG_NAME, typeof(AppConfig)) as AppConfig;
                        if (instance == null)
                        {
                            instance = new AppConfig();
                        }
                    }
                    return instance;
                }
            }
            // Copies fields into the existing object rather than replacing it, so it relies on the
            // getter having created the instance already; a null value is ignored.
            set
            {
                if (value == null)
                {
                    return;
                }
                AppConfig.instance.appId = value.appId;
                AppConfig.instance.serverType = value.serverType;
                AppConfig.instance.verifier = value.verifier;
                AppConfig.instance.useIDFA = value.useIDFA;
                AppConfig.instance.useAdvertisingID = value.useAdvertisingID;
            }
        }

        public string appId = String.Empty;

        public string serverType = "production";

        public string verifier = String.Empty;

        public int useIDFA = 1;//0:disable, 1:enable

        public int useAdvertisingID = 1;//0:disable, 1:enable

        public AppConfig()
        {

        }

        public static void Save(string appId, string serverType, string verifier, int useIDFA, int useAdvertisingID)
        {
            lock (syncLock)
            {
                try
                {
                    Instance.appId = appId;
                    Instance.serverType = serverType;
                    Instance.verifier = verifier;
                    Instance.useIDFA = useIDFA;
                    Instance.useAdvertisingID = useAdvertisingID;
                    Backup = Instance;
                    // Uses the field directly because the Instance reads above have already made
                    // it non-null.
                    SerializeXmlUtil.SaveToAssets(CONFIG_NAME, instance);
                }
                catch (Exception e)
                {
                    MLog.ex(e);
                    MLog.e("Unable to save app config to " + CONFIG_NAME);
                    Instance = AppConfig.Backup;
                }
            }
        }

        public static AppConfig Load()
        {
            return AppConfig.Instance;
        }

        public static AppConfig ReLoad()
        {
            // Runs outside syncLock. The next Instance read re-reads the asset, while Backup keeps
            // whatever Save last copied into it.
            instance = null;
            return AppConfig.Instance;
        }
    }
}
