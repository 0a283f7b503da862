/*
 * Fixed names and paths for the audio setup: the config file, resource and embed locations, file
 * extension, skip-copy flags, cue enum names and bundle export and download paths, plus error
 * codes for failed audio setup steps.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Audio
{
    public enum AudioErrorStatus
    {
        UNKNOWN = 0,
        ERROR_ASSETS_JSON,
        ERROR_DEAL_SETTING_JSON,
        ERROR_DEAL_INITIALIZE
    }

    public static class AudioConstants
    {
        /* Audio settings const */
		public const string PROJECT_JSON_FILE           = "DeALConfig.json";
		public const string RESOURCE_BASE_PATH          = "audio/deal/";
		public const string RESOURCE_SE_DIR 		    = "SE";
        public const string EMBED_BASE_PATH             = "Assets/StreamingAssets/audio/deal/";
        public const string AUDIO_FILE_EXT              = ".bytes";
        public const bool SKIP_COPY_EMBED_FILE_IF_EXISTS = true;
        public const bool SKIP_COPY_BUNDLE_FILE_IF_EXISTS = true;

		/// <summary>
		/// These strings are spelled the same as the cue enum type names BGM, SE_MAIN, SE_BATTLE,
		/// JINGLE and NA in DeALCommon.cs.
		/// </summary>
		public const string ENUM_NAME_BGM               = "BGM";
		public const string ENUM_NAME_SE_MAIN           = "SE_MAIN";
		public const string ENUM_NAME_SE_BATTLE         = "SE_BATTLE";
		public const string ENUM_NAME_JINGLE            = "JINGLE";
		public const string ENUM_NAME_NA                = "NA";

        public const string ENUM_NAME_DIAGNOSIS         = "DIAGNOSIS";
        public const string ENUM_NAME_VOICE             = "VOICE";

        public const string EXPORT_BUNDLE_EXT           = ".unity3d";
        public const string EXPORT_BUNDLE_BASE_PATH     = "deal/";
        public const string EXPORT_BUNDLE_PROJECT_JSON_NAME = "deal_json_b";
        public const string EXPORT_BUNDLE_SE_NAME       = "SE_b";

        public const string DOWNLOAD_BUNDLE_BASE_PATH   = "deal/android/";
        /// <summary>
        /// A constant expression may use a constant declared further down, so Environment works
        /// here; this gives "deal/android/deal_json_b", and the SE path below gives
        /// "deal/android/SE_b", both under DOWNLOAD_BUNDLE_BASE_PATH.
        /// </summary>
        public const string DOWNLOAD_BUNDLE_PROJECT_JSON_PATH = EXPORT_BUNDLE_BASE_PATH+Environment+"/"+EXPORT_BUNDLE_PROJECT_JSON_NAME;
        public const string DOWNLOAD_BUNDLE_SE_PATH =          EXPORT_BUNDLE_BASE_PATH+Environment+"/"+EXPORT_BUNDLE_SE_NAME;
        public const string Environment                 = "android"; 
    }

}
