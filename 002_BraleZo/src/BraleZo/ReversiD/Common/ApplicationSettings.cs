/*
 * Holds process-wide static settings: app and server mode, asset and game server addresses, start
 * tab, game mode, and the derived host pieces. UpdateSubDomainString turns AppMode and ServerType
 * into the api, match and ext subdomains. UpdateAPIModeInstance then builds APIMode from those
 * subdomains, or from GameServer when it is set, and logs the result. Because the second reads
 * what the first writes, they must run in that order after either mode changes. Static fields
 * initialise top to bottom, so GameServer is already set when LocalAssetServer is computed from
 * it.
 */
namespace BraleZo.ReversiD.Common
{
    public class ApplicationSettings
    {
        /// <summary>
        /// FPS viewのOn/Offを保持するプロパティ
        /// </summary>
		public static bool FPSViewEnabled = false;

        /// <summary>
        /// アセットサーバの接続先（外部サーバか／ローカルサーバか）
        /// </summary>
        /// <returns>The server type.</returns>
        public static AssetServerType AssetServerType;

        /// <summary>
        /// Changing this has no effect on the subdomains or APIMode until both Update methods run
        /// again.
        /// </summary>
        public static AppMode AppMode = AppMode.PRODUCT;

        /// <summary>
        /// Only read when AppMode is DEVELOPMENT.
        /// </summary>
        public static ServerType ServerType = ServerType.QA1;

        /// <summary>
        /// Stays null until UpdateAPIModeInstance first runs.
        /// </summary>
        public static APIMode APIMode;

        /// <summary>
        /// The game server stand-in (stubs/GameServer), e.g. "https://127.0.0.1:8443", from the
        /// environment variable REVERSID_GAME_SERVER. When set, the API and matching hosts and
        /// LocalAssetServer point at it.
        /// </summary>
        public static string GameServer = System.Environment.GetEnvironmentVariable("REVERSID_GAME_SERVER");

        /// <summary>
        /// アセットサーバとして接続するローカルサーバ
        /// </summary>
        public static string LocalAssetServer = GameServer != null ? GameServer + "/" : "http://192.168.0.60:9100/";


        /// <summary>
        /// ************************
        /// サーバ種別：サブドメイン部分だけを切り出してセットする．
        /// ************************
        /// </summary>
        public static string ApiSubDomain;
        /// <summary>
        /// MatchSubDomain and ExtSubDomain are set together with ApiSubDomain in
        /// UpdateSubDomainString; ExtSubDomain is not read in this class.
        /// </summary>
        public static string MatchSubDomain;
        public static string ExtSubDomain;


        public static TabContent StartedTabContent = TabContent.PVP_BATTLE;

        public static bool IsStartedChangeDeviceFlow;

        /// <summary>
        /// Each IsGameMode property below is true only while GameMode holds its one matching value.
        /// </summary>
        public static GameMode GameMode = GameMode.UNKNOWN;

        public static bool IsGameModeUnknown { get { return (GameMode == GameMode.UNKNOWN); } }
        public static bool IsGameModeQuest { get { return (GameMode == GameMode.QUEST); } }
        public static bool IsGameModePvP { get { return (GameMode == GameMode.PVP); } }
        public static bool IsGameModeFirstPlay { get { return (GameMode == GameMode.FIRST_PLAY); } }
        public static bool IsGameModeHowToBattle { get { return (GameMode == GameMode.HOW_TO_BATTLE); } }

        public static void UpdateAPIModeInstance()
        {
            switch (AppMode)
            {
                // Modes without an account get fixed placeholder hosts and the fourth argument
                // false; every other mode builds hosts from the subdomains, or takes GameServer
                // when it is set.
                case AppMode.UNKNOWN:
                case AppMode.WITHOUT_ACCOUNT:
                    APIMode = new APIMode(AppMode, "https://exmaple.com/xxx", "https://exmaple.com/xxx", false, true);
                    break;
                default:
                    APIMode = new APIMode(AppMode
                                   , GameServer ?? "https://" + ApiSubDomain + ".game.example"
                                                   , GameServer ?? "https://" + MatchSubDomain + ".game.example"
                                                   , true, true);
                    break;
            }

            // Logs the mode, host, root directory and the other APIMode flags, for checking which
            // server the build talks to.
            var dash = "##################################################";
            UnityEngine.Debug.Log("\n" + dash);
            var msg = "<color=lime>【API AppMode Setting】</color>\n____________________________________________________________";
            UnityEngine.Debug.Log(string.Format(msg));
            msg = "AppMode: {0}\nHost: {1}";
            UnityEngine.Debug.Log(string.Format(msg, APIMode.AppMode, APIMode.Host));
            msg = "RootDir: {0}\nIsCypyt: {1}";
            UnityEngine.Debug.Log(string.Format(msg, APIMode.RootDir, APIMode.IsCryct));
            msg = "Verbose: {0}";
            UnityEngine.Debug.Log(string.Format(msg, APIMode.Verbose));
            UnityEngine.Debug.Log(dash + "\n");
        }

        public static void UpdateSubDomainString()
        {
            // Stays empty when no case below matches, so any AppMode without a case yields the
            // bare "api", "match" and "ext".
            string subDomain = string.Empty;

            switch (AppMode)
            {
                case AppMode.UNKNOWN:
                case AppMode.WITHOUT_ACCOUNT:
                    // These modes get "xxxapi", "xxxmatch" and "xxxext", which the API hosts
                    // ignore, since UpdateAPIModeInstance uses fixed hosts for the same modes.
                    subDomain = "xxx";
                    break;

                // A ServerType missing from this chain leaves the prefix empty, giving the same
                // subdomains as PRODUCT.
                case AppMode.DEVELOPMENT:
                    if (ServerType == ServerType.QA0)
                    {
                        subDomain = "qa0-";
                    }
                    else if (ServerType == ServerType.QA1)
                    {
                        subDomain = "qa1-";
                    }
                    else if (ServerType == ServerType.QA2)
                    {
                        subDomain = "qa2-";
                    }
                    else if (ServerType == ServerType.QA3)
                    {
                        subDomain = "qa3-";
                    }
                    else if (ServerType == ServerType.QA4)
                    {
                        subDomain = "qa4-";
                    }
                    else if (ServerType == ServerType.QA5)
                    {
                        subDomain = "qa5-";
                    }
                    else if (ServerType == ServerType.QA6)
                    {
                        subDomain = "qa6-";
                    }
                    else if (ServerType == ServerType.QA7)
                    {
                        subDomain = "qa7-";
                    }
                    else if (ServerType == ServerType.QA8)
                    {
                        subDomain = "qa8-";
                    }
                    else if (ServerType == ServerType.QA9)
                    {
                        subDomain = "qa9-";
                    }
                    else if (ServerType == ServerType.QA100)
                    {
                        subDomain = "qa100-";
                    }
                    else if (ServerType == ServerType.QA101)
                    {
                        subDomain = "qa101-";
                    }
                    else if (ServerType == ServerType.QA102)
                    {
                        subDomain = "qa102-";
                    }
                    else if (ServerType == ServerType.QA103)
                    {
                        subDomain = "qa103-";
                    }
                    else if (ServerType == ServerType.QA104)
                    {
                        subDomain = "qa104-";
                    }
                    else if (ServerType == ServerType.QA105)
                    {
                        subDomain = "qa105-";
                    }
                    else if (ServerType == ServerType.QA106)
                    {
                        subDomain = "qa106-";
                    }
                    else if (ServerType == ServerType.QA107)
                    {
                        subDomain = "qa107-";
                    }
                    else if (ServerType == ServerType.QA108)
                    {
                        subDomain = "qa108-";
                    }
                    else if (ServerType == ServerType.QA109)
                    {
                        subDomain = "qa109-";
                    }
                    else if (ServerType == ServerType.QA110)
                    {
                        subDomain = "qa110-";
                    }
                    else if (ServerType == ServerType.QA111)
                    {
                        subDomain = "qa111-";
                    }
                    else if (ServerType == ServerType.QA112)
                    {
                        subDomain = "qa112-";
                    }
                    else if (ServerType == ServerType.QA113)
                    {
                        subDomain = "qa113-";
                    }
                    else if (ServerType == ServerType.QA114)
                    {
                        subDomain = "qa114-";
                    }
                    else if (ServerType == ServerType.QA115)
                    {
                        subDomain = "qa115-";
                    }
                    else if (ServerType == ServerType.QA999)
                    {
                        subDomain = "qa999-";
                    }
                    break;

                case AppMode.PRODUCT:
                    subDomain = string.Empty;
                    break;
            }
            // Example: DEVELOPMENT with QA105 gives "qa105-api", "qa105-match" and "qa105-ext";
            // PRODUCT gives "api", "match" and "ext".
            ApiSubDomain = subDomain + "api";
            MatchSubDomain = subDomain + "match";
            ExtSubDomain = subDomain + "ext";
        }
    }
}
