/*
 * Runs the login flows, each built as a chain of coroutine steps with Routine.Serial and started
 * through UnityUtils. Each step calls a Sakasho or game-server API and then polls, frame by frame,
 * a field that the API callback fills in: player id, player token, activate token or session. Any
 * error callback goes to Fail, which stops the chain and reports through the stored failure
 * callback. The last step, Succeed, checks that the session's UserId matches the Sakasho player
 * id, then initialises UserManager and reports success. Callers construct the helper, call one
 * Retrieve method, and call Destroy to drop the callbacks.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Notifications;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// ログインで使用する情報を取得するヘルパークラス。
    /// </summary>
    public sealed class LoginHelper
    {
        /// <summary>
        /// Captured once at construction and sent with the UUID, activate, session and debug
        /// session requests.
        /// </summary>
        private readonly string mPushToken;

        public LoginHelper()
        {
            // Starts from the stored session. Any step that obtains a new session replaces it, and
            // Succeed hands the final one to UserManager.
            Session = UserManager.Instance.Session;
            mPushToken = PushNotificationHelper.PushTokenIfEnabled;
        }

        public void Destroy()
        {
            // With both callbacks cleared, a later Succeed or Fail reports nothing. Reset also
            // stops any running chain.
            mLoginSuccessCallback = null;
            mLoginFailureCallback = null;
            Reset();
        }

        public ImmutableSessionModel Session { get; private set; }

        /// <summary>
        /// 通常のセッション取得実装。
        /// </summary>
        public void RetrieveSession(bool forceCreate, Action successCallback, Action<APIError> failureCallback)
        {
            // コールバックを登録
            mLoginSuccessCallback = successCallback;
            // Callbacks are stored in fields, so a second call replaces the first call's
            // callbacks.
            mLoginFailureCallback = failureCallback;

            // Priority: a saved activate token (a device change that did not finish activating)
            // comes first, then a saved UUID, and only then a new user. Each branch calls Reset
            // itself.
            if (UserPrefs.ExistChangeDeviceActivateToken) {
                LoginWithPersistanceActivateToken();
            } else if (Session.HaveValidUUID) {
                Login(forceCreate);
            } else {
                CreateNewUser();
            }
        }

        /// <summary>
        /// 機種変の合言葉によるセッション取得実装。
        /// </summary>
        public void RetrieveSessionWithPasscode(string contactId, string passcode, Action successCallback, Action<APIError> failureCallback)
        {
            // コールバックを登録
            mLoginSuccessCallback = successCallback;
            mLoginFailureCallback = failureCallback;

            Reset();
            // Adding the device yields an activate token, activation exchanges it for a session,
            // and passphrase registration sets the Sakasho player id that Succeed compares with
            // the session.
            mLoginRoutine = Routine.Serial(
                SendPasscode(contactId, passcode),
                ActivateDevice(),
                RegisterSakashoPassphrase(),
                Routine.Func(() => Succeed(Session))
            );
            UnityUtils.StartCoroutine(mLoginRoutine);
        }

        /// <summary>
        /// 機種変のSNSログインによるセッション取得実装。
        /// </summary>
        public void RetreiveSessionWithSNSType(SNSType type, bool forceLogout, Action successCallback, Action<APIError> failureCallback)
        {
            Debug.Log(type + "にログインして機種変更しログイン開始\n");

            // コールバックを登録
            mLoginSuccessCallback = successCallback;
            mLoginFailureCallback = failureCallback;
            
            Reset();
            Func<bool, IEnumerator> func = null;
            switch (type)
            {
                case SNSType.FACEBOOK:
                    func = LoginFacebook;
                    break;
                case SNSType.TWITTER:
                    func = LoginTwitter;
                    break;
                case SNSType.LINE:
                    func = LoginLINE;
                    break;
                default:
                    // An unsupported type throws before any chain starts, although the callbacks
                    // are already replaced.
                    throw new Exception("Invalid SNSType: " + type);
            }
            mLoginRoutine = Routine.Serial(
                func(forceLogout),
                ActivateDevice(),
                RegisterSakashoPassphrase(),
                Routine.Func(() => Succeed(Session))
            );
            UnityUtils.StartCoroutine(mLoginRoutine);
        }

        public void RetrieveSessionWithUserId(long userId, Action successCallback, Action<APIError> failureCallback)
        {
            // In PRODUCT mode this returns without storing or invoking either callback.
            if (ApplicationSettings.AppMode == AppMode.PRODUCT)
            {
                Debug.LogError("プロダクション版では利用できません.\n");
                return;
            }

            Debug.Log("デバッグ専用UserIdを指定してログイン開始.\n");

            // コールバックを登録
            mLoginSuccessCallback = successCallback;
            mLoginFailureCallback = failureCallback;

            Reset();
            mLoginRoutine = Routine.Serial(
                RetrieveSessionWithUserId(userId),
                RegisterSakashoPassphrase(),
                Routine.Func(() => Succeed(Session))
            );
            UnityUtils.StartCoroutine(mLoginRoutine);
        }

        /// <summary>
        /// 新規登録実装。
        /// (1) Sakashoにログイン    （PlayerId / PlayerToken）
        /// (2) サーバーからUUID取得  （UUID / Salt）
        /// </summary>
        private void CreateNewUser()
        {
            Debug.Log("新規登録開始.\n");
            Reset();
            // The new Sakasho player id and token are sent to get a UUID session. Succeed then
            // compares that session's UserId with the player id from the first step.
            mLoginRoutine = Routine.Serial(
                RetrieveNewSakashoPlayerId(),
                RetrieveNewSakashoPlayerToken(),
                RetrieveUUID(),
                Routine.Func(() => Succeed(Session))
            );
            UnityUtils.StartCoroutine(mLoginRoutine);
        }

        /// <summary>
        /// 通常ログイン実装。
        /// (2) ローカルに保存されているUUIDでサーバーからセッション取得  （Session）
        /// </summary>
        private void Login(bool forceCreate)
        {
            Debug.Log("<color=lime>永続化されているUUIDでログイン開始.</color>\n");

            // 検疫：Sakasho側の機種変更が中途半端に終わっており、ゲームしか機種変更できていない場合。
            bool hasSakashoChangeDeviceStarted = UserPrefs.ExistSakashoChangeDeviceStartedFlag;
            if (hasSakashoChangeDeviceStarted) {
                Debug.LogWarning("Sakasho側の機種変更が未完了のためsakashowPassphraseを依頼\n");
                // The flag is saved before passphrase registration and cleared only when it
                // succeeds. If it is still present, the session is forced to be recreated and
                // registration is repeated. Otherwise Routine.Empty fills the slot.
                forceCreate = true;
            }

            Reset();
            mLoginRoutine = Routine.Serial(
                RetrieveSakashoPlayerStatus(),
                RetrieveSession(forceCreate),
                hasSakashoChangeDeviceStarted ? RegisterSakashoPassphrase() : Routine.Empty(),
                Routine.Func(() => Succeed(Session))
            );
            UnityUtils.StartCoroutine(mLoginRoutine);
        }

        /// <summary>
        /// 端末に保存された機種変更ActivateTokenを有効化してログイン。
        /// 
        ///  - RetrieveSakashoPlayerStatus をしない。Sakashoへはパスフレーズ登録で機種登録する。
        ///  - RetrieveSession も不要。機種変更ActivateTokenで有効化すると、まとめてSessionが取得できる。
        /// </summary>
        private void LoginWithPersistanceActivateToken()
        {
            Debug.Log("機種変更ActivateTokenが端末に存在するので機種変更してログイン\n");
            Reset();
            // Read from prefs here because ActivateDevice sends this field and writes it back to
            // prefs.
            mChangeDeviceActivateToken = UserPrefs.ChangeDeviceActivateToken;
            mLoginRoutine = Routine.Serial(
                ActivateDevice(),
                RegisterSakashoPassphrase(),
                Routine.Func(() => Succeed(Session))
            );
            UnityUtils.StartCoroutine(mLoginRoutine);
        }
        
        /// <summary>
        /// (1) Sakashoにログイン。
        /// </summary>
        private IEnumerator RetrieveNewSakashoPlayerId()
        {
            Debug.Log("SakashoからPlayerIdを取得開始.\n");
            // Device login data is cleared first, so CreatePlayer makes a fresh player and does
            // not reuse one stored on the device.
            SakashoUserToken.ClearDeviceLoginData();
            SakashoUserToken.CreatePlayer(
                data => { ParseSakashoPlayerId(data); }, 
                sakashoError => { Fail(sakashoError); }
            );
            // Waits until ParseSakashoPlayerId sets the id. On error, Fail stops the chain, so
            // this loop is not resumed.
            while (mSakashoPlayerId == null) {
                yield return null;
            }
        }
        
        /// <summary>
        /// (1) Sakashoにログイン。
        /// </summary>
        private IEnumerator RetrieveNewSakashoPlayerToken()
        {
            Debug.Log("SakashoからPlayerTokenを取得開始.\n");
            SakashoGameServerLinkage.GetLinkagePlayerToken(data =>
            {
                var code = JSONNode.Parse(data);
                mSakashoPlayerToken = code["sakasho_player_game_linkage_token"];
                Debug.Log("SakashoからPlayerTokenを取得成功.\n");
            }, 
            error => { Fail(error); }
            );
            // Ends as soon as the token field is non-null. Reset clears it first, so an earlier
            // value cannot end the wait.
            while (mSakashoPlayerToken == null) {
                yield return null;
            }
        }

        /// <summary>
        /// (2) SakashoPlayerId,SakashoPlayerTokenをサーバーへ送り、UUIDとセッションを取得。
        /// </summary>
        private IEnumerator RetrieveUUID()
        {
            Debug.Log("APIサーバからUUIDを取得開始.\n");
            ImmutableSessionModel session = null;;
            var uuidApi = new UuidAPI();
            uuidApi.RegisterCallback(
                (AppAPI sender, ImmutableSessionModel newSession) =>
                {
                    Debug.Log("APIサーバからUUIDを取得成功.\n");
                    session = newSession;
                },
                (AppAPI sender, APIError apiError) => { Fail(apiError); });
            // Sends the Sakasho id and token with the push token. The returned session carries the
            // UUID and salt that later logins use.
            uuidApi.Send(mSakashoPlayerId, mSakashoPlayerToken, mPushToken);
            while (session == null) {
                yield return null;
            }
            if (session != null)
            {
                Session = session;
            }
        }

        /// <summary>
        /// 機種追加APIを準備する。成功すると機種変更ActivateTokenを保持する。
        /// </summary>
        private AddDeviceAPI ReadyAddDeviceAPI()
        {
            Debug.Log("機種変更しログイン開始\n");
            
            // SNSと合言葉、どちらの機種変更でも使用する。
            mChangeDeviceActivateToken = null;
            var api = new AddDeviceAPI();
            api.RegisterCallback(
                (AppAPI sender, string token) => { mChangeDeviceActivateToken = token; },
                (AppAPI sender, APIError apiError) => { Fail(apiError); });
            return api;
        }
        private IEnumerator LoginFacebook(bool forceLogout)
        {
            Debug.Log("Facebookにログイン開始.\n");
            var service = new FBService();
            // The callback reacts only to an error message. Completion is detected by polling
            // IsLoggedIn below.
            service.Login(forceLogout, (status, errorMessage) => {
                if (errorMessage != null) {
                    Fail(APIStatus.FACEBOOK_LOGIN_ERROR, errorMessage);
                }
            });
            while (!service.IsLoggedIn) {
                yield return null;
            }

            // The device is added only after the SNS login, using the service's access token. The
            // wait below ends when the add-device callback stores the activate token.
            var api = ReadyAddDeviceAPI();
            api.SendWithFacebook(service.AccessToken);
            while (mChangeDeviceActivateToken == null) {
                yield return null;
            }
        }

        private IEnumerator LoginTwitter(bool forceLogout)
        {
            Debug.Log("Twitterにログイン開始.\n");
            var service = new TwitterService();
            service.Login(forceLogout, errorMessage => {
                if (errorMessage != null) {
                    Fail(APIStatus.TWITTER_LOGIN_ERROR, errorMessage);
                }
            });
            while (!service.IsLoggedIn) {
                yield return null;
            }

            var api = ReadyAddDeviceAPI();
            string accessToken = service.AccessToken;
            string accessTokenSecret = service.AccessTokenSecret;
            api.SendWithTwitter(accessToken, accessTokenSecret);
            while (mChangeDeviceActivateToken == null) {
                yield return null;
            }
        }

        private IEnumerator LoginLINE(bool forceLogout)
        {
            Debug.Log("LINEにログイン開始.\n");
            var service = new LINEService();
            service.Login(forceLogout, errorMessage => {
                if (errorMessage != null) {
                    Fail(APIStatus.LINE_LOGIN_ERROR, errorMessage);
                }
            });
            while (!service.IsLoggedIn) {
                yield return null;
            }
            service.Destroy();

            var api = ReadyAddDeviceAPI();
            api.SendWithLINE(service.AccessToken);
            while (mChangeDeviceActivateToken == null) {
                yield return null;
            }
        }

        private IEnumerator SendPasscode(string contactId, string passcode)
        {
            Debug.Log("APIサーバーに機種を追加開始.\n");
            var api = ReadyAddDeviceAPI();
            api.SendWithPasscode(contactId, passcode);
            while (mChangeDeviceActivateToken == null) {
                yield return null;
            }
        }

        private IEnumerator ActivateDevice()
        {
            Debug.Log("<color=lime>端末アクティベート</color>\n");
            // The token is saved before activation and deleted only in the success callback. If
            // activation does not finish, the next RetrieveSession finds the token and retries
            // activation first.
            UserPrefs.ChangeDeviceActivateToken = mChangeDeviceActivateToken;
            ImmutableSessionModel session = null;
            var api = new ActivateDeviceAPI();
            api.RegisterCallback(
                (AppAPI sender, ImmutableSessionModel newSession) => {
                    UserPrefs.DeleteChangeDeviceActivateToken();
                    session = newSession;
                },
                (AppAPI sender, APIError apiError) => { Fail(apiError); });
            api.Send(mChangeDeviceActivateToken, mPushToken);
            while (session == null) {
                yield return null;
            }
            Session = session;
        }

        /// <summary>
        /// (3) Sakashoの現在のログイン情報を再取得。
        /// </summary>
        private IEnumerator RetrieveSakashoPlayerStatus()
        {
            // Reads the Sakasho player id for the existing device, which ValidatePlayerId later
            // compares with the session's UserId.
            SakashoUserToken.GetPlayerStatus(
                data => { ParseSakashoPlayerId(data); }, 
                error => { Fail(error); });
            while (mSakashoPlayerId == null) {
                yield return null;
            }
        }

        /// <summary>
        /// (3)(4) UUIDをサーバーへ送り、セッションを取得。
        /// </summary>
        private IEnumerator RetrieveSession(bool forceCreate)
        {
            ImmutableSessionModel session = null;
            var sessionApi = new SessionAPI();
            sessionApi.RegisterCallback(
                (AppAPI sender, ImmutableSessionModel newSession) => { session = newSession; },
                (AppAPI sender, APIError apiError) => { Fail(apiError); });
            // Uses the stored UUID and salt. forceCreate is passed to the server and is also
            // forced to true in Login when an unfinished Sakasho device change is found.
            sessionApi.Send(Session.UUID, Session.Salt, mPushToken, forceCreate);
            while (session == null) {
                yield return null;
            }
            Session = session;
        }

        /// <summary>
        /// (2) Sakashoへパスフレーズ情報を登録する
        /// パスフレーズはAPIから取得する。
        /// </summary>
        private IEnumerator RegisterSakashoPassphrase()
        {
            // The first attempt plus up to five retries makes at most six attempts, one second
            // apart. After an attempt with retryCount 5 fails, the loop breaks.
            int retryCount = 0;
            int retryMax = 5;
            SakashoError sakashoError;
            while (true)
            {
                Debug.Log("<color=lime>Sakashoにパスフレーズを登録し機種登録.</color>\n");
                bool wait = true;
                sakashoError = null;
                // In WITHOUT_ACCOUNT mode wait becomes false with no error, so the step ends at
                // once as a success.
                if (ApplicationSettings.AppMode == AppMode.WITHOUT_ACCOUNT)
                {
                    Debug.LogError("デバッグモードなのでSakasho SDKを実行しない.\n");
                    wait = false;
                }
                else if (string.IsNullOrEmpty(Session.SakashoPassphrase))
                {
                    Debug.LogError("APIサーバーから取得したパスフレーズが空.\n");
                    Fail(APIStatus.SAKASHO_ERROR, "取得したパスフレーズが空");
                }
                else
                {                    
                    UserPrefs.SaveSakashoChangeDeviceStartedFlag();
                    SakashoUserToken.CreatePlayerFromPassphraseWithPlayerId(
                        (int)Session.UserId,
                        Session.SakashoPassphrase,
                        data =>
                        {
                            Debug.Log("Sakasho側の機種変更 成功.");
                            wait = false;
                            //Sakashoパスフレーズの登録等に成功した場合、すぐに機種変ステータスを削除する。
                            UserPrefs.DeleteSakashoChangeDeviceStartedFlag();
                            // Updates mSakashoPlayerId, which ValidatePlayerId compares with
                            // Session.UserId in Succeed.
                            ParseSakashoPlayerId(data);
                        },
                        error => { sakashoError = error; }
                    );
                }
                // Ends on either success (wait cleared) or an error from the Sakasho callback.
                while (wait && sakashoError == null)
                {
                    yield return null;
                }

                if (sakashoError == null)
                {
                    yield break;
                }

                if (retryCount >= retryMax)
                {
                    break;
                }

                retryCount++;

                yield return new WaitForSeconds(1);
            }
            // リトライ上限に達した場合は失敗とする。
            Fail(sakashoError);
            yield return null;
        }

        /// <summary>
        /// (2) レスポンスからPlayerIdを取得。
        /// </summary>
        private void ParseSakashoPlayerId(string data)
        {
            try {
                var json = JSONNode.Parse(data);
                // Any parse exception becomes a JSON_INVALID failure, which stops the chain.
                mSakashoPlayerId = AppModel.ParseJSONValue(json, "player_id", string.Empty);
                Debug.Log("SakashoからPlayerId取得: " + mSakashoPlayerId + "\n" + data);
            } catch (Exception e) {
                Debug.LogError(e);
                Fail(APIStatus.JSON_INVALID, "PlayerIdを取得できません。");
            }
        }

        /// <summary>
        /// デバッグ専用。
        /// </summary>
        private IEnumerator RetrieveSessionWithUserId(long userId)
        {
            Debug.Log(string.Format("<color=lime>デバッグ専用UserIdを指定してSessionを取得.</color>\nUserID: {0}", userId));
            ImmutableSessionModel session = null;
            var api = new CreateSessionAPI();
            api.RegisterCallback(
                (AppAPI sender, ImmutableSessionModel newSession) => { session = newSession; },
                (AppAPI sender, APIError apiError) => { Fail(apiError); });
            // Gets a session for any given user id directly, and is reachable only outside PRODUCT
            // mode.
            api.Send(userId, mPushToken, 1440);
            while (session == null) {
                yield return null;
            }
            Session = session;
        }

        private void Reset()
        {
            // Clearing these lets the wait loops poll for fresh values. mChangeDeviceActivateToken
            // is not cleared here, because LoginWithPersistanceActivateToken sets it right after
            // Reset.
            mSakashoPlayerId = null;
            mSakashoPlayerToken = null;
            StopRoutine();
        }

        private void StopRoutine()
        {
            UnityUtils.StopCoroutine(mLoginRoutine);
        }

        private bool ValidatePlayerId()
        {
            if (ApplicationSettings.AppMode == AppMode.WITHOUT_ACCOUNT)
            {
                return true;
            }
            if (Session == null)
            {
                return false;
            }
            // Compares the UserId as a decimal string, so UserId 12345 matches only a player id of
            // "12345". WITHOUT_ACCOUNT mode always passes.
            return Session.UserId.ToString() == mSakashoPlayerId;
        }

        private void Succeed(ImmutableSessionModel session)
        {
            // Succeed runs as the last step of the chain, so it stops the chain before reporting.
            StopRoutine();
            Session = session;
            if (ValidatePlayerId()) {
                if (mLoginSuccessCallback != null) {
                    // ログイン終了の時点でセッションを初期化(APIリクエスト,UserTokenの初期化に必要な情報は取得済み)
                    UserManager.Instance.InitWithSession(Session);
                    mLoginSuccessCallback();
                }
            }
            else {
                // A mismatch is reported through the failure callback even though every step
                // succeeded.
                Fail(APIStatus.MISMATCH_PLAYERID, null);
            }
        }

        private void Fail(APIError apiError)
        {
            // Fail can be called from any API callback while a step is waiting. Stopping the chain
            // means that step's wait loop never resumes.
            StopRoutine();
            if (mLoginFailureCallback != null) {
                mLoginFailureCallback(apiError);
            }
        }

        private void Fail(SakashoError sakashoError)
        {
            // A Sakasho error is wrapped as an APIError so that every failure reaches the caller
            // in one form.
            APIError apiError = new APIError(sakashoError);
            Fail(apiError);
        }

        private void Fail(APIStatus status, string message)
        {
            APIError apiError = new APIError(status, message, null);
            Fail(apiError);
        }

        /// <summary>
        /// Shared by all flows of this instance: the callbacks from the last Retrieve call, values
        /// filled in by API callbacks and polled by the steps, and the running chain.
        /// </summary>
        private Action mLoginSuccessCallback;
        private Action<APIError> mLoginFailureCallback;
        private string mSakashoPlayerId;
        private string mSakashoPlayerToken;
        private string mChangeDeviceActivateToken;
        private Routine mLoginRoutine;
    }
}
