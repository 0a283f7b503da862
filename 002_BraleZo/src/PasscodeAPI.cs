/// <summary>
/// Sends a session-bound request to /auth/passcode with no fields of its own and wraps the reply in
/// an ImmutableDeviceLinkModel for the success callback. There is no Send overload here, so callers
/// use the inherited Send after RegisterCallback.
/// </summary>
public class PasscodeAPI : AppAPI {

    private System.Action<AppAPI, global::BraleZo.ReversiD.Main.Models.ImmutableDeviceLinkModel> mSucceedCallback;

    public PasscodeAPI(global::BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session) {
        mPath = "/auth/passcode";
    }

    public void RegisterCallback(System.Action<AppAPI, global::BraleZo.ReversiD.Main.Models.ImmutableDeviceLinkModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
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
