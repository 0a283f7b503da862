/// <summary>
/// Sends a player token on an existing session to /auth/updatesakashotoken. On success the callback
/// gets only the API object, and the reply body is not read.
/// </summary>
public class UpdateSakashoTokenAPI : AppAPI {

    private System.Action<AppAPI> mSucceedCallback;

    public UpdateSakashoTokenAPI(global::BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session) {
        mPath = "/auth/updatesakashotoken";
    }

    public void RegisterCallback(System.Action<AppAPI> succeedCallback, System.Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// The token is written to mRequestData before the inherited Send runs, so it is part of this
    /// request.
    /// </summary>
    public void Send(string sakashoPlayerToken) {
        mRequestData["sakasho_player_token"] = sakashoPlayerToken;
        Send();
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node) {
        if (mSucceedCallback != null) {
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error) {
        // NOP
    }
}
