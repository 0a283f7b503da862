/*
 * Provides localized SDK message strings, loaded once from an XML asset chosen by the device's
 * accept language and cached without locking. GetStringResourceName takes the part of Platform's
 * AcceptLang before the first '-' and tries the matching suffixed resource, falling back to the
 * default name. Reading AcceptLang also triggers Platform initialization.
 */
using System;

using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Util;
using Ixdalor.Core.SDK;

namespace Ixdalor.Core.SDK
{
    public class SDKStringResources
    {
        private static SDKStringResources instance;

        public string dashboardDefaultErrorTitle;
        public string dashboardDefaultErrorMessage;

        public string ngcommandTimeoutAlertTitle;
        public string ngcommandTimeoutAlertMessage;
        public string ngcommandTimeoutAlertOkLabel;

        public string adGetErrorTitle;

        private static string DEFAULT_RESOURCE_NAME = "Settings/" + Const.SDKIxdalorName + "_strings";
        public static SDKStringResources GetInstance()
        {
            if (instance == null)
            {
                string name = GetStringResourceName();
                instance = SerializeXmlUtil.LoadFromAssets(name, typeof(SDKStringResources)) as SDKStringResources;
                if (instance == null)
                {
                    // When no asset loads, every string field stays null.
                    instance = new SDKStringResources();
                }
            }
            return instance;
        }

        private static string GetStringResourceName()
        {
            string acceptLang = Platform.Instance.AcceptLang;
            string langCode = string.Empty;
            if (!string.IsNullOrEmpty(acceptLang) && acceptLang.Contains("-"))
            {
                langCode = acceptLang.Split(new char[] { '-' })[0];

            }
            // "ja-jp" tries "Settings/" + SDKIxdalorName + "_strings_ja", while "en-us" goes
            // straight to the default. An AcceptLang without '-' leaves langCode empty, so the
            // name tried ends in a bare "_".
            if (!string.Equals(langCode, "en"))
            {
                string lang_file = DEFAULT_RESOURCE_NAME + "_" + langCode;
                if (UnityEngine.Resources.Load(lang_file) != null)
                {
                    return lang_file;
                }
                MLog.i("Could not find " + lang_file + ". use dafault resource file " + DEFAULT_RESOURCE_NAME);
            }
            return DEFAULT_RESOURCE_NAME;
        }
    }
}
