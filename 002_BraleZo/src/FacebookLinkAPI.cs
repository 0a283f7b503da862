/// <summary>
/// Sends a Facebook access token on an existing session to /auth/facebooklink and wraps the reply
/// in an ImmutableDeviceLinkModel for the success callback. The session goes to the AppAPI base
/// constructor. OnFailure adds nothing beyond what the base does with mFailureCallback.
/// </summary>
public class FacebookLinkAPI : AppAPI {

    private System.Action<AppAPI, global::BraleZo.ReversiD.Main.Models.ImmutableDeviceLinkModel> mSucceedCallback;

    public FacebookLinkAPI(global::BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session) {
        mPath = "/auth/facebooklink";
    }

    public void RegisterCallback(System.Action<AppAPI, global::BraleZo.ReversiD.Main.Models.ImmutableDeviceLinkModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string accessToken, bool forceUpdate = true) {
        mRequestData["facebook_token"] = accessToken;
        // The SimpleJSON AsBool setter stores a JSON boolean rather than a string. forceUpdate
        // defaults to true.
        mRequestData["force_update"].AsBool = forceUpdate;
        Send();
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node) {
        if (mSucceedCallback != null) {
            var model = new global::BraleZo.ReversiD.Main.Models.ImmutableDeviceLinkModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error) {
        // NOP
    }
}
