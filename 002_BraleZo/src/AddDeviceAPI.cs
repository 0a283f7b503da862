/// <summary>
/// Builds one request for the /auth/adddevice path from one of four credential sets and passes the
/// activate_token read from the reply to the success callback. It uses the base constructor that
/// takes no session, and sets mIgnoreAppVersionUpdate for AppAPI to read. Call RegisterCallback
/// before any SendWith method so the callback is in place when OnSucceed runs.
/// </summary>
public class AddDeviceAPI : AppAPI {

    private System.Action<AppAPI, string> mSucceedCallback;

    public AddDeviceAPI()
        : base() {
        mPath = "/auth/adddevice";
        mIgnoreAppVersionUpdate = true;
    }

    public void RegisterCallback(System.Action<AppAPI, string> succeedCallback, System.Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// Keys set by an earlier SendWith call on the same instance stay in mRequestData, since
    /// nothing here removes them.
    /// </summary>
    public void SendWithFacebook(string facebookToken) {
        mRequestData["facebook_token"] = facebookToken;
        Send();
    }

    public void SendWithPasscode(string userId, string passcode) {
        mRequestData["user_id"] = userId;
        mRequestData["passcode"] = passcode;
        Send();
    }

    public void SendWithTwitter(string twitterToken, string twitterTokenSecret) {
        mRequestData["twitter_token"] = twitterToken;
        mRequestData["twitter_token_secret"] = twitterTokenSecret;
        Send();
    }

    public void SendWithLINE(string lineAccessToken) {
        mRequestData["line_access_token"] = lineAccessToken;
        Send();
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node) {
        if (mSucceedCallback != null) {
            string activateToken = global::BraleZo.ReversiD.Models.AppModel.ParseJSONValue(node, "activate_token", string.Empty);
            mSucceedCallback(this, activateToken);
        }
    }

    protected override void OnFailure(APIError error) {
        // NOP
    }
}
