/// <summary>
/// Posts a user id and player token to /auth/uuid along with the device name, OS string and model
/// from UnityEngine.SystemInfo, then turns the reply into an ImmutableSessionModel for the success
/// callback. It uses the base constructor that takes no session, and sets mIgnoreAppVersionUpdate
/// for AppAPI to read.
/// </summary>
public class UuidAPI : AppAPI {

    private System.Action<AppAPI, global::BraleZo.ReversiD.Models.ImmutableSessionModel> mSucceedCallback;

    public UuidAPI()
        : base() {
        mPath = "/auth/uuid";
        mIgnoreAppVersionUpdate = true;
    }

    public void RegisterCallback(System.Action<AppAPI, global::BraleZo.ReversiD.Models.ImmutableSessionModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string userId, string sakashoPlayerToken, string pushToken) {
        mRequestData["user_id"] = userId;
        mRequestData["sakasho_player_token"] = sakashoPlayerToken;
        mRequestData["device_info"] = UnityEngine.SystemInfo.deviceName;
        mRequestData["os_version"] = UnityEngine.SystemInfo.operatingSystem;
        mRequestData["model"] = UnityEngine.SystemInfo.deviceModel;
        // push_token is only added when a token is given, so a null pushToken leaves the key out
        // of the request.
        if (pushToken != null) {
            mRequestData["push_token"] = pushToken;
        }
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
