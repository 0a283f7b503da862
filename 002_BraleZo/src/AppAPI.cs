/*
 * Sends a JSON request to the server and turns the reply into a subclass success call or a
 * failure. Send starts a coroutine that posts the parameters, optionally zipped and encrypted, and
 * retries transport failures; the reply is then decrypted and parsed on a thread-pool thread while
 * the main thread polls for the result. CheckJSON routes server errors either to the subclass or
 * to static events shared by all instances, and successful replies update static server time,
 * live-maintenance and version state before the version check decides whether OnSucceed runs.
 * Subclasses set mPath and flags in their constructors, fill mRequestData and register callbacks
 * before calling Send.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using System.Threading;
using BraleZo.ReversiD.Utils;

public abstract class AppAPI {

	// Events
	public static event EventHandler<APIAppMaintenanceEventArgs> AppMaintenanceEvent;
	public static event EventHandler<APILiveStatusEventArgs> LiveStatusEvent;
	public static event EventHandler<APIFirstPlayStatusEventArgs> FirstPlayStatusEvent;
	public static event EventHandler<APISessionExpiredEventArgs> SessionExpiredEvent;
	public static event EventHandler<APISessionInvalidEventArgs> SessionInvalidEvent;
	public static event EventHandler<SakashoTokenExpiredEventArgs> SakashoTokenExpiredEvent;
	public static event EventHandler<APIAccountBanEventArgs> AccountBanEvent;
	public static event EventHandler<APISakashoTokenOtherIdEventArgs> SakashoTokenOtherIdEvent;
	public static event EventHandler<APIAppUpdateEventArgs> AppUpdateEvent;
	// Events:END

	// Static
	public static string AppRequiredVersion {
		get;
		private set;
	}

	public static string AppLatestVersion {
		get;
		private set;
	}

	public static double LastServerTime {
		get;
		private set;
	}

	public static bool IsLiveMaintenance {
		get;
		private set;
	}

	// Inner


	private const int RETRY_INTERVAL_SECONDS = 1;

	/// <summary>
	/// Number of extra attempts after a web error or empty reply; with the default 3, a request is
	/// tried at most four times before OnAPIFailure.
	/// </summary>
	protected int MaxRetryCount = 3;

	/// <summary>
	/// True only for instances built with a session; SendWithNewSession refuses to run otherwise.
	/// </summary>
	protected bool mRequireSession;

	/// <summary>
	/// When false, CheckJSON rejects a non-maintenance reply that was not encrypted, reporting
	/// RESPONSE_TEXT_INVALID.
	/// </summary>
	protected bool mAllowedPlainText;

	/// <summary>
	/// When true, the request body goes out as plain JSON even in IsCryct mode.
	/// </summary>
	protected bool mAllowedRequestPlainText;

	/// <summary>
	/// Selects MatchingRootDir instead of RootDir as the URL root in Path.
	/// </summary>
	protected bool mIsMathingAPI;

	/// <summary>
	/// When true, every server error goes straight to OnAPIFailure instead of the static events,
	/// and a forced update still lets OnSucceed run.
	/// </summary>
	protected bool mIgnoreAppAPIEvent;

	/// <summary>
	/// When true, a forced update does not raise AppUpdateEvent and OnSucceed still runs.
	/// </summary>
	protected bool mIgnoreAppVersionUpdate;

	// HTTPS通信にする場合はtrue
	protected bool mUseSSL = true;

	protected string mPath;

	/// <summary>
	/// Subclass-filled payload; Init nests this same object under the data key of mRequestParams,
	/// so writes made after construction still reach the request.
	/// </summary>
	protected JSONClass mRequestData;

	/// <summary>
	/// Called after the subclass OnFailure for failures that reach OnAPIFailure; errors routed to
	/// static events skip it.
	/// </summary>
	protected Action<AppAPI, APIError> mFailureCallback;


	protected ImmutableSessionModel mSession;

	/// <summary>
	/// Whole request envelope holding os, version, data and, for session APIs, session.
	/// </summary>
	private JSONClass mRequestParams;

	/// <summary>
	/// Non-null only while a request is in flight; Send uses it as the already-sending guard and
	/// Abort disposes it.
	/// </summary>
	private WWW mWWWRequest;

	private string mResponseText;

	/// <summary>
	/// Written by the thread-pool parse and read by the WaitParsedJSON poll; its becoming non-null
	/// is the hand-off signal between them.
	/// </summary>
	private JSONNode mParsedJSON;

	/// <summary>
	/// Last transport or empty-reply error, passed to OnAPIFailure once retries run out.
	/// </summary>
	private APIError mWebError;

	/// <summary>
	/// Counts retries on this instance; Resend and SendWithNewSession do not reset it.
	/// </summary>
	private int mRetryCount;

	private bool mUseTransaction;


	public AppAPI () {
		Init();
		mRequireSession = false;
	}
	
	/// <summary>
	/// Throws on a null session model; if the session string itself is null, an empty string is
	/// sent and an error is logged instead.
	/// </summary>
	public AppAPI (ImmutableSessionModel session) {
		
		if (session == null) {
			throw new Exception("no session.");
		}
		
		Init();
		
		mSession = session;

		mRequestParams["session"] = mSession == null ? null : mSession.Session;
		
		if (mRequestParams["session"] == null ) {
			mRequestParams["session"] = string.Empty;
			Debug.LogError("Session is null.Logic error.\n");
		}
		
		mRequireSession = true;
	}

	/// <summary>
	/// Gives every static event an empty handler so CheckJSON and the Check methods can raise them
	/// without a null check even when nobody has subscribed.
	/// </summary>
	static AppAPI () {

		AppMaintenanceEvent = delegate (object sender, APIAppMaintenanceEventArgs args) { };
		LiveStatusEvent = delegate (object sender, APILiveStatusEventArgs args) { };
		FirstPlayStatusEvent = delegate (object sender, APIFirstPlayStatusEventArgs args) { };
		SessionExpiredEvent = delegate (object sender, APISessionExpiredEventArgs args) { };
		SessionInvalidEvent = delegate (object sender, APISessionInvalidEventArgs args) { };
		SakashoTokenExpiredEvent = delegate (object sender, SakashoTokenExpiredEventArgs args) { };
		AccountBanEvent = delegate (object sender, APIAccountBanEventArgs args) { };
		SakashoTokenOtherIdEvent = delegate (object sender, APISakashoTokenOtherIdEventArgs args) { };
		AppUpdateEvent = delegate (object sender, APIAppUpdateEventArgs args) { };
		
		ApplicationSettings.UpdateAPIModeInstance ();
	}

	/// <summary>
	/// Swaps in a fresh session and sends again, for session APIs only; clearing mWWWRequest first
	/// lets the guard in Send pass.
	/// </summary>
	public void SendWithNewSession (ImmutableSessionModel newSession) {
		if (!mRequireSession) {
			Debug.LogError("Bad method call.Session dont need this api.");
			return;
		}
		
		if (mSession.Session == null) {
			Debug.LogError("Sessionが無い.ロジックエラーです.");
		}
		
		mWWWRequest = null;
		mResponseText = null;
		mSession = newSession;

		mRequestParams["session"] = mSession == null ? null : mSession.Session;
		
		if (mRequestParams["session"] == null ) {
			mRequestParams["session"] = string.Empty;
			Debug.LogError("Session is null.Logic error.\n");
		}
		
		Send();
	}

	/// <summary>
	/// Disposes the in-flight request; if the Request coroutine resumes, it finds mWWWRequest null
	/// and stops without retrying or calling back.
	/// </summary>
	public void Abort () {
		if (mWWWRequest == null) {
			return;
		}
		
		Debug.Log(string.Format("[API] Abort\n{0}", this.Path));
		mWWWRequest.Dispose();
		mWWWRequest = null;
	}
	
	/// <summary>
	/// Aborts any in-flight request, clears the previous error and reply, and starts over; the
	/// retry count is kept.
	/// </summary>
	public void Resend () {
		Abort();
		mWebError = null;
		mResponseText = null;
		Send();
	}
	
	/// <summary>
	/// Clears the last error, then starts the dummy-file loader in WITHOUT_ACCOUNT mode or the
	/// network coroutine otherwise.
	/// </summary>
	public virtual void Send (){
		mWebError = null;
		
		if (ApplicationSettings.APIMode.Verbose) {
			Debug.Log(string.Format("【 API call 】\n{0}",
				"____________________________________________________________"));
			Debug.Log(string.Format("Request: {0}\nIN : {1}",
				this.Path, mRequestParams.ToString()));
		}			
		
		// A second Send while the web request object still exists is ignored with a warning.
		if (mWWWRequest != null) {
			Debug.LogWarning("Already called api.");
			return;
		}
		
		if (IsWithoutAccountMode) {
			UnityUtils.StartCoroutine(LoadDebugJSON());
		} else {
			UnityUtils.StartCoroutine(Request());
		}
	}

	/// <summary>
	/// Builds a form body of data= followed by the parameters, posts it, and on a usable reply
	/// hands the text to a background parse.
	/// </summary>
	private IEnumerator Request () {
		
		Dictionary<string, string> header = new Dictionary<string, string>();
		header.Add("Content-Type","application/x-www-form-urlencoded");
		
		string requestParams = null;

		if (ApplicationSettings.APIMode.IsCryct && !mAllowedRequestPlainText) {
			// 暗号化集約モードかつテキスト送信でない場合は暗号化する
			string request = mRequestParams.ToString();
			AESUtils.ToZipAndEncode(ref request);
			requestParams = string.Format("data={0}", request);
		} else {
			requestParams = string.Format("data={0}",mRequestParams.ToString());
		}
		
		byte[] requestBytes = System.Text.Encoding.ASCII.GetBytes(requestParams);
		
		// Giving WWW a byte body makes it send a POST with the header's form content type.
		mWWWRequest = new WWW(this.Path, requestBytes, header);
		mWWWRequest.threadPriority = UnityEngine.ThreadPriority.Low;
		yield return mWWWRequest;
		
		// Reached after Abort has disposed and nulled the request, or if it did not finish; no
		// callbacks run in that case.
		if (mWWWRequest == null || !mWWWRequest.isDone) {
			yield break;
		}
		
		// Transport failures become WEB_EXCEPTION with a user-facing message; debug mode appends
		// the raw WWW error text.
		if (!string.IsNullOrEmpty(mWWWRequest.error)) {
			var message = "通信エラーが発生しました。\nインターネット接続を確認してください。特に問題のない場合、時間をおいてお試しください。";

			if (StaticData.Instance.EnabledDebugMode) {
				message += "\n\n[" + mWWWRequest.error + "]";
			}

			mWebError = new APIError(APIStatus.WEB_EXCEPTION, message, this);
		} else {
			mResponseText = mWWWRequest.text;
		}
		
		// Releasing the request here clears the Send guard, so RetryIfNeed can send again.
		mWWWRequest.Dispose();
		mWWWRequest = null;
		
		// Transport errors and empty bodies both wait RETRY_INTERVAL_SECONDS before RetryIfNeed
		// chooses between another Send and OnAPIFailure.
		if (mWebError != null ) {
			yield return new WaitForSeconds(RETRY_INTERVAL_SECONDS);
			RetryIfNeed();
			yield break;
		}
		
		if (string.IsNullOrEmpty(mResponseText)) {
			mWebError = new APIError(APIStatus.STATUS_EMPTY, null, this);
			yield return new WaitForSeconds(RETRY_INTERVAL_SECONDS);
			RetryIfNeed();
			yield break;
		}
		
		// Decryption and parsing run on a thread-pool thread; the result comes back only through
		// mParsedJSON, and all callbacks run later from the coroutine.
		ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(System.Object obj){
			DecodeJSON();
		}));
		
		UnityUtils.StartCoroutine(WaitParsedJSON());
	}


	public virtual string Path {
		get {
			if (mPath.IndexOf("http://") >= 0) {
				return mPath;
			}

			string root = mIsMathingAPI
				? ApplicationSettings.APIMode.MatchingRootDir
				: ApplicationSettings.APIMode.RootDir;

			if (mUseSSL) {
				root = root.Replace("http://", "https://");
			}
			
			return root + mPath;
		}
	}

	public JSONNode ReceivedNode {
		get;
		private set;
	}

	/// <summary>
	/// The data object inside the last successful reply, or null if none has been received.
	/// </summary>
	public JSONNode Data {
		get { return this.ReceivedNode == null ? null : this.ReceivedNode["data"]; }
	}

	// Encryptedなテキストかどうか
	public bool IsCryctResponseText {
		get;
		private set;
	}

	public override string ToString (){
		return string.Format("[ AppAPI ]\nPath = {0}\n\nIN.\n{1}\n\nOUT.\n{2}", this.Path,
		                     mRequestParams == null ? "null" : mRequestParams.ToString(),
		                     ReceivedNode == null ? "null" : ReceivedNode.ToString());
	}

	/// <summary>
	/// Treats any non-empty reply whose first character is not an opening brace as encrypted and
	/// records that in IsCryctResponseText; null or empty text returns false and leaves the flag
	/// unchanged.
	/// </summary>
	private bool CheckCryctResponseText (string responseText) {
		if (responseText == null || responseText.Length == 0) {
			return false;
		}
		
		// JSONフォーマットでなければ暗号化されたテキストと判断する
		IsCryctResponseText = responseText.Substring(0, 1) != "{";
		return IsCryctResponseText;
	}
	
	#region Implement AppAPI

	protected abstract void OnSucceed (JSONNode data);

	protected abstract void OnFailure (APIError error);

	#endregion

	/// <summary>
	/// Setting true writes a new transaction_id into the payload once; retries and Resend reuse it,
	/// while setting true again replaces it.
	/// </summary>
	protected bool UseTransaction {
		get {
			return mUseTransaction;
		}
		set {
			mUseTransaction = value;

			if (mUseTransaction) {
				mRequestData["transaction_id"] = GenerateTransactionId();
			}
		}
	}

	private void Init () {
		mRequestParams = new JSONClass();
		mRequestParams["os"] = Application.platform == RuntimePlatform.IPhonePlayer ? "I" : "A";
		mRequestParams["version"] = "2.3.1";
		
		mRequestData = new JSONClass();
		mRequestParams["data"] = mRequestData;
	}

	/// <summary>
	/// With MaxRetryCount 3, failures one to three raise mRetryCount to 1, 2 and 3 and resend; the
	/// fourth failure reports mWebError through OnAPIFailure.
	/// </summary>
	private void RetryIfNeed () {
		if (mRetryCount < MaxRetryCount) {
			mRetryCount++;
			
			if (mWWWRequest != null ) {
				if (ApplicationSettings.APIMode.Verbose) {
					Debug.Log("Retry API " + mRetryCount + " > " + this.Path);
				}
				Abort();
			}
			
			Send();
		} else {
			OnAPIFailure(mWebError);
		}
	}

	/// <summary>
	/// Runs on the thread-pool thread; it copies the reply text and assigns mParsedJSON as its last
	/// step, which releases WaitParsedJSON.
	/// </summary>
	private void DecodeJSON () {
		
		var responseText = mResponseText;
		
		if (CheckCryctResponseText(responseText)) {
			// Encryptedされたコードかどうか判定
			AESUtils.ToDecodeAndUnzip(ref responseText);
		}
		
		mParsedJSON = ParseToJSON(responseText);
	}

	/// <summary>
	/// Polls once per frame on the main thread so CheckJSON and every callback run there; resetting
	/// mParsedJSON afterwards makes the next send wait again.
	/// </summary>
	private IEnumerator WaitParsedJSON () {
		
		while (mParsedJSON == null) {
			yield return null;	
		}
		
		CheckJSON(mParsedJSON);
		mParsedJSON = null;
	}

	/// <summary>
	/// A parse exception only logs a warning; the string.Empty fallback still returns a non-null
	/// node, so the WaitParsedJSON loop ends.
	/// </summary>
	private JSONNode ParseToJSON (string text) {
		JSONNode jsonNode = null;
		
		try {
			if (ApplicationSettings.APIMode.Verbose) {
				string log = "Response: {0}\nOUT: {1}";
				Debug.Log(string.Format(log, "/api" + this.mPath, text));
			}
				
			jsonNode = JSON.Parse(text);
		} catch (Exception e) {
			Debug.LogWarning(e.Message);
		}
		
		return jsonNode ?? string.Empty;
	}

	/// <summary>
	/// The plain-text check runs first except for maintenance statuses; errors are then matched in
	/// the order ban, session expiry, session invalid, maintenance, token expiry, other id, with
	/// anything else going to OnAPIFailure.
	/// </summary>
	private void CheckJSON (JSONNode jsonNode) {
		
		if (jsonNode != null ) {
			APIError error = new APIError(jsonNode, this);
			
			if (!APIStatusHelper.IsMaintanance(error.Status)) {
				// メンテナンス中でない
				
				// 暗号化されたのレスポンスでない
				if (!mAllowedPlainText && !IsCryctResponseText) {
					
					OnAPIFailure(
						new APIError(
							APIStatus.RESPONSE_TEXT_INVALID,
						APIStatusHelper.GetAPIErrorMessage(APIStatus.RESPONSE_TEXT_INVALID), this)
					);
					return;
				}
			}
			
			// Errors routed to a static event call neither OnFailure nor mFailureCallback; the
			// event args carry this instance for the handler.
			if (error.IsError) {
				
				if (mIgnoreAppAPIEvent) {
					// AppAPI共通のエラー処理を無視する場合
					OnAPIFailure(error);
				} else if (APIStatusHelper.IsAccountBan(error.Status)) {
					Debug.LogError("Account Ban.");
					AccountBanEvent(this, new APIAccountBanEventArgs(this, error));
				} else if (APIStatusHelper.IsSessionExpire(error.Status)) {
					Debug.LogWarning("Session expired.");
					SessionExpiredEvent(this, new APISessionExpiredEventArgs(this, error));
				} else if (APIStatusHelper.IsSessionInvalid(error.Status)) {
					Debug.LogError("Session invalid.");
					SessionInvalidEvent(this, new APISessionInvalidEventArgs(this, error));
				} else if (APIStatusHelper.IsMaintanance(error.Status)) {
					Debug.LogWarning("Maintenance now.");
					AppMaintenanceEvent(this, new APIAppMaintenanceEventArgs(this, error));
				} else if (APIStatusHelper.IsSakashoTokenExpired(error.Status)) {
					Debug.LogWarning("Sakasho token expired.");
					SakashoTokenExpiredEvent(this, new SakashoTokenExpiredEventArgs(this, error));
				} else if (APIStatusHelper.IsSakashoTokenOtherId(error.Status)) {
					Debug.LogError("Sakasho token otherId.");
					SakashoTokenOtherIdEvent(this, new APISakashoTokenOtherIdEventArgs(this, error));
				} else {
					OnAPIFailure(error);
				}
			} else {
				OnAPISucceed(jsonNode);
			}
		} else {
			OnAPIFailure(new APIError(APIStatus.JSON_INVALID, APIStatusHelper.GetAPIErrorMessage(APIStatus.JSON_INVALID), this));
		}
	}
	
	/// <summary>
	/// Stores the reply, then updates server time, live status and first-play status before
	/// CheckAppVersions decides whether OnSucceed runs, so subclasses already see the new static
	/// values.
	/// </summary>
	private void OnAPISucceed (JSONNode node) {
		this.ReceivedNode = node;
		JSONNode data = this.Data;
		
		if (ApplicationSettings.APIMode.Verbose) {
			Debug.Log("Succeed API: " + this.AbsolutePath
			          + "\nOUT.data: " + data.ToString());
			Debug.Log("------------------------------------------------------------\n");
		}
		
		SetLastServerTime();
		CheckLiveMaintenance();
		CheckFirstPlayStatus(data);
		CheckAppVersions(data);
	}

	/// <summary>
	/// time is read from the top level of the reply, not from data.
	/// </summary>
	private void SetLastServerTime () {
		var time = ReceivedNode["time"].AsDouble;
		LastServerTime = time;
		APIClock.Instance.ChangeLastServerTime(time);
	}

	/// <summary>
	/// Raises LiveStatusEvent only on a change: for example, a switch from false to maintenance
	/// raises once, and later maintenance replies raise nothing.
	/// </summary>
	private void CheckLiveMaintenance () {
		var wasLiveMaintenenance = IsLiveMaintenance;
		var liveStatus = AppModel.ParseJSONValue(ReceivedNode, "live_status", string.Empty);
		IsLiveMaintenance = liveStatus == "maintenance";
		
		if (wasLiveMaintenenance != IsLiveMaintenance) {
			LiveStatusEvent(this, new APILiveStatusEventArgs(IsLiveMaintenance, this));
		}
	}

	/// <summary>
	/// Raised on every successful reply whose data contains firstplay_status, with the integer cast
	/// straight to FirstPlayStatus.
	/// </summary>
	private void CheckFirstPlayStatus (JSONNode data) {
		if (data["firstplay_status"] != null) {
			var status = (FirstPlayStatus)data["firstplay_status"].AsInt;
			FirstPlayStatusEvent(this, new APIFirstPlayStatusEventArgs(status));
		}
	}

	/// <summary>
	/// Reads the required and latest versions from the top-level app_version and compares them with
	/// the built-in client version; manual-update and normal statuses go to OnSucceed.
	/// </summary>
	private void CheckAppVersions (JSONNode data) {
		AppRequiredVersion = (string)this.ReceivedNode["app_version"]["required"];
		AppLatestVersion = (string)this.ReceivedNode["app_version"]["latest"];
		
		ApplicationUpdateStatus status
			= ApplicationUpdateChecker.Check("2.3.1", AppRequiredVersion, AppLatestVersion);
		
		bool isManualUpdate = status == ApplicationUpdateStatus.MANUAL_UPDATE;
		bool isForceUpdate = status == ApplicationUpdateStatus.FORCE_UPDATE;
		bool isFirstOfficialUpdate = ApplicationUpdateChecker.IsFirstOfficialUpdate(AppRequiredVersion, AppLatestVersion);
		
		if (isManualUpdate) {
			OnSucceed(data);
		} else if (isForceUpdate) {
			if (this is GetStaticDataAPI) {
				// GETスタティックデータはアップデートチェックのため
				// 強制アップデートでも静的データを登録しておく
				StaticData.Instance.RegisterStaticData(data);
			}
			
			// When AppUpdateEvent is raised, neither OnSucceed nor the success callback runs for
			// this request.
			if (mIgnoreAppAPIEvent || mIgnoreAppVersionUpdate) {
				OnSucceed(data);
			} else {
				AppUpdateEvent(
					this,
					new APIAppUpdateEventArgs(
						this,
						isForceUpdate,
						isFirstOfficialUpdate,
						null
						)
					);
			}
		} else {
			OnSucceed(data);
		}
	}

	/// <summary>
	/// Logs in verbose mode, then calls the subclass OnFailure before the registered failure
	/// callback.
	/// </summary>
	private void OnAPIFailure (APIError error) {
		
		if (ApplicationSettings.APIMode.Verbose) {
			string line = "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx\n";
			string log = "[Failure API:]\n{0}";
			Debug.LogError(string.Format(log, line));
			log = "Path: {0}\nStatus: {1}";
			Debug.LogError(string.Format(log, this.AbsolutePath, error.Status));
			
			if (error.RecievedNode != null) {
				log = "OUT: {0}\nMessage: {1}";
				Debug.LogError(string.Format(log, error.RecievedNode, error.Message));
			} else if (error.Message != null) {
				log = "Message: {0}";
				Debug.LogError(string.Format(log, error.Message));
			}
			
			Debug.LogError(line);
		}
		
		OnFailure(error);
		
		if (mFailureCallback != null) {
			mFailureCallback(this, error);
		}
	}
	
	/// <summary>
	/// Used only in log lines.
	/// </summary>
	private string AbsolutePath {
		get { return "/api" + mPath; }
	}
	
	/// <summary>
	/// Serves replies from StreamingAssets instead of the network; for mPath /app/pushtoken it
	/// reads Jsons/Dev/_DummyAPI/app/pushtoken.txt.
	/// </summary>
	private IEnumerator LoadDebugJSON () {
		// Dummy files are plain JSON, so the encrypted-reply check has to be bypassed.
		this.mAllowedPlainText = true;
		
		string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, "Jsons/Dev/_DummyAPI" + mPath + ".txt");
		
		Debug.LogError("StreamingAssetsのJSONをロード.\n" + filePath);
		
		var result = default(string);
		
		if (filePath.Contains("://")) {
			var www = new WWW(filePath);
			yield return www;
			result = www.text;
		} else {
			result = System.IO.File.ReadAllText(filePath);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		if (result == null) {
			throw new Exception("Not found json file.\n " + filePath);
		}

		// Parsed directly on the main thread, so WaitParsedJSON finishes at once.
		mParsedJSON = ParseToJSON(result);

		yield return UnityUtils.StartCoroutine(WaitParsedJSON());
	}

	private bool IsWithoutAccountMode {
		get { return ApplicationSettings.AppMode == AppMode.WITHOUT_ACCOUNT; }
	}
		
	/// <summary>
	/// The first 8 of the 32 hex digits from the N format are kept; a clock value rounding to 1234
	/// after the 0.001 scale and a GUID starting a1b2c3d4 give 1234-a1b2c3d4.
	/// </summary>
	private string GenerateTransactionId () {
		var uuid = System.Guid.NewGuid();
		var time = System.Math.Round(APIClock.Instance.Now * 0.001f);
		var uuidString = uuid.ToString("N").Substring(0, 8);
		return string.Format("{0}-{1}", time, uuidString);
	}
}
