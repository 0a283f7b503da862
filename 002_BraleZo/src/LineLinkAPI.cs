/// <summary>
/// Sends a LINE access token on an existing session to /auth/linelink and wraps the reply in an
/// ImmutableDeviceLinkModel for the success callback. The session goes to the AppAPI base
/// constructor. OnFailure does nothing here, leaving failures to the base and the stored
/// mFailureCallback.
/// </summary>
public class LineLinkAPI : AppAPI {

    private System.Action<AppAPI, global::BraleZo.ReversiD.Main.Models.ImmutableDeviceLinkModel> mSucceedCallback;

    public LineLinkAPI(global::BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session) {
        mPath = "/auth/linelink";
    }

    public void RegisterCallback(System.Action<AppAPI, global::BraleZo.ReversiD.Main.Models.ImmutableDeviceLinkModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string lineAccessToken, bool forceUpdate = true) {
        mRequestData["line_access_token"] = lineAccessToken;
        // Stored through AsBool as a JSON boolean. It defaults to true when omitted.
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
