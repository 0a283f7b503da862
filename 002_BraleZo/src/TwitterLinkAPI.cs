/// <summary>
/// Sends a Twitter token and token secret on an existing session to /auth/twitterlink and wraps the
/// reply in an ImmutableDeviceLinkModel for the success callback. The session goes to the AppAPI
/// base constructor. OnFailure adds nothing, so failures reach callers only through the stored
/// mFailureCallback.
/// </summary>
public class TwitterLinkAPI : AppAPI {

    private System.Action<AppAPI, global::BraleZo.ReversiD.Main.Models.ImmutableDeviceLinkModel> mSucceedCallback;

    public TwitterLinkAPI(global::BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session) {
        mPath = "/auth/twitterlink";
    }

    public void RegisterCallback(System.Action<AppAPI, global::BraleZo.ReversiD.Main.Models.ImmutableDeviceLinkModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string twitterToken, string twitterTokenSecret, bool forceUpdate = true) {
        mRequestData["twitter_token"] = twitterToken;
        mRequestData["twitter_token_secret"] = twitterTokenSecret;
        // Sent as a JSON boolean through AsBool. It defaults to true.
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
