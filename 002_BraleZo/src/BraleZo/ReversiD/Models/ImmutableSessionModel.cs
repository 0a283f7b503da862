/*
 * Carries the server session data: UUID, session token and expiry, user id, registration time,
 * salt and related values. The UUID and salt are kept across launches in PlayerPrefs. The
 * parameterless constructor only restores UUID and salt. The JSON constructor restores them,
 * overlays the response, and writes them back unless the app runs without an account. The copy
 * constructor clones every field but replaces LiveServer with the caller's value. Setters are
 * protected, so values change only through construction or subclasses.
 */
using BraleZo.ReversiD.Common;
using Newtonsoft.Json;
using SimpleJSON;

namespace BraleZo.ReversiD.Models
{
    public class ImmutableSessionModel : AppModel
    {
        public const string UUID_KEY = "UUID";
        public const string SALT_KEY = "Salt";
        public const string DEFAULT_PLAYER_PREF_VALUE = "";

        public ImmutableSessionModel()
        {
            UUID = UnityEngine.PlayerPrefs.GetString(UUID_KEY, string.Empty);
            Salt = UnityEngine.PlayerPrefs.GetString(SALT_KEY, string.Empty);
        }

        /// <summary>
        /// The stored UUID and salt are loaded first so that a response without "uuid" or "salt"
        /// keeps them.
        /// </summary>
        public ImmutableSessionModel(JSONNode node)
        {
            UUID = UnityEngine.PlayerPrefs.GetString(UUID_KEY, string.Empty);
            Salt = UnityEngine.PlayerPrefs.GetString(SALT_KEY, string.Empty);

            ParseJSON(node);

            // Nothing is persisted in account-less mode. Otherwise, the UUID and salt are stored.
            if (ApplicationSettings.AppMode != AppMode.WITHOUT_ACCOUNT)
            {
                // Writes back whichever UUID and salt ParseJSON ended with. Save commits them
                // right away instead of waiting for the application to quit.
                UnityEngine.PlayerPrefs.SetString(UUID_KEY, this.UUID);
                UnityEngine.PlayerPrefs.SetString(SALT_KEY, this.Salt);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        public ImmutableSessionModel(ImmutableSessionModel other, string liveServer)
        {
            UUID = other.UUID;
            Session = other.Session;
            SessionExpire = other.SessionExpire;
            UserId = other.UserId;
            RegistTime = other.RegistTime;
            IsNewMember = other.IsNewMember;
            Salt = other.Salt;
            SakashoPassphrase = other.SakashoPassphrase;

            LiveServer = liveServer;
            RemainTimes = other.RemainTimes;
            ResetTime = other.ResetTime;
        }

        /// <summary>
        /// Excluded from Newtonsoft serialization because it is derived. It only rejects
        /// string.Empty, which is the PlayerPrefs default when nothing is stored.
        /// </summary>
        [JsonIgnore]
        public bool HaveValidUUID
        {
            get
            {
                return UUID != string.Empty;
            }
        }

        public string UUID
        {
            get;
            protected set;
        }

        public string Session
        {
            get;
            protected set;
        }

        public long SessionExpire
        {
            get;
            protected set;
        }

        public ulong UserId
        {
            get;
            protected set;
        }

        public long RegistTime
        {
            get;
            protected set;
        }

        public bool IsNewMember
        {
            get;
            protected set;
        }

        public string Salt
        {
            get;
            protected set;
        }

        public string LiveServer
        {
            get;
            protected set;
        }

        public string SakashoPassphrase
        {
            get;
            protected set;
        }

        public int RemainTimes
        {
            get;
            protected set;
        }

        public double ResetTime
        {
            get;
            protected set;
        }

        public override string ToString()
        {
            // RemainTimes and ResetTime are not included in this text.
            return string.Format("[ImmutableSessionModel: HaveValidUUID={0}, UUID={1}, Session={2}, SessionExpire={3}, UserId={4}, RegistTime={5}, IsNewMember={6}, Salt={7}, LiveServer={8}, SakashoPassphrase={9}]", HaveValidUUID, UUID, Session, SessionExpire, UserId, RegistTime, IsNewMember, Salt, LiveServer, SakashoPassphrase);
        }

        /// <summary>
        /// Must run after UUID and Salt are loaded, because those two fall back to their current
        /// values. Every other field resets to a fixed default when its key is missing; for
        /// example, Session becomes null and SessionExpire 0.
        /// </summary>
        protected void ParseJSON(JSONNode node)
        {
            UUID = ParseJSONValue<string>(node, "uuid", UUID);
            Session = ParseJSONValue<string>(node, "session", null);
            SessionExpire = ParseJSONValue<long>(node, "session_expire", 0L);
            UserId = ParseJSONValue<ulong>(node, "user_id", 0UL);
            RegistTime = ParseJSONValue<long>(node, "regist_time", 0L);
            IsNewMember = ParseJSONValue<bool>(node, "is_new_member", false);
            Salt = ParseJSONValue<string>(node, "salt", Salt);
            LiveServer = ParseJSONValue<string>(node, "live_server", null);
            SakashoPassphrase = ParseJSONValue<string>(node, "sakasho_passphrase", null);
            // A missing key gives -1, which keeps an absent count distinct from a real count of 0.
            this.RemainTimes = ParseJSONValue<int>(node, "remain_times", -1);
            this.ResetTime = ParseJSONValue<double>(node, "reset_time", 0.0d);
        }
    }
}
