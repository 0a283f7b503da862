/// <summary>
/// Sends a /debug/createsession request for a given user id and device details, and turns the reply
/// into an ImmutableSessionModel for the success callback. It uses the base constructor that takes
/// no session. The failure callback is only stored in the inherited mFailureCallback, because
/// OnFailure here does nothing.
/// </summary>
public class CreateSessionAPI : AppAPI {

    private System.Action<AppAPI, global::BraleZo.ReversiD.Models.ImmutableSessionModel> mSucceedCallback;

    public CreateSessionAPI()
        : base() {
        mPath = "/debug/createsession";
    }

    public void RegisterCallback(System.Action<AppAPI, global::BraleZo.ReversiD.Models.ImmutableSessionModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// expireMinites defaults to 24 * 60 = 1440 and, like userId, is sent as a decimal string
    /// (userId 42 becomes "42"). push_token is left out when pushToken is null.
    /// </summary>
    public void Send(long userId, string pushToken, long expireMinites = 24 * 60) {
        mRequestData["user_id"] = userId.ToString();
        mRequestData["os_version"] = UnityEngine.SystemInfo.operatingSystem;
        mRequestData["model"] = UnityEngine.SystemInfo.deviceModel;
        if (pushToken != null) {
            mRequestData["push_token"] = pushToken;
        }
        mRequestData["expire_minites"] = expireMinites.ToString();
        Send();
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node) {
        if (mSucceedCallback != null) {
            var session = new global::BraleZo.ReversiD.Models.ImmutableSessionModel(node);
            mSucceedCallback(this, session);
        }
    }

    protected override void OnFailure(APIError error) {
        // NOP
    }
}
