/*
 * Holds editable static switches for development runs and copies them into ApplicationSettings
 * when SetUp is called.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using UnityEngine;

namespace BraleZo.ReversiD.Dev
{
    public static class TestSettings
    {
        public static bool CLEAR_CACHE = false;
        public static AppMode APP_MODE = AppMode.DEVELOPMENT;
        public static ServerType SERVER_TYPE = ServerType.QA5;
        public static string TESTING_USER_ID = "496628";
        public static string LOCAL_ASSET_SERVER = "http://192.168.0.75:9100/";
        public static AssetServerType ASSET_SERVER_TYPE = AssetServerType.LOCAL;

        public static List<string> ONLY_DOWNLOAD_ASSETS = new List<string>() { "swf" };
        public static List<string> EXCEPT_DOWNLOAD_ASSETS = new List<string>();

        public static void SetUp()
        {
            ApplicationSettings.AppMode = APP_MODE;
            ApplicationSettings.ServerType = SERVER_TYPE;

            ApplicationSettings.AssetServerType = ASSET_SERVER_TYPE;
            ApplicationSettings.LocalAssetServer = LOCAL_ASSET_SERVER;
            // This call comes after the four assignments above, so anything it reads from
            // ApplicationSettings already holds this class's values.
            ApplicationSettings.UpdateSubDomainString();

            // CLEAR_CACHE defaults to false. Setting it to true makes SetUp clear Unity's cached
            // downloads.
            if (CLEAR_CACHE)
            {
                Caching.CleanCache();
            }
        }
    }
}
