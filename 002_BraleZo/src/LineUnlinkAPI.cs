/// <summary>
/// Sends a session-bound request to /auth/lineunlink with no fields of its own. On success the
/// registered callback gets only the API object, and the reply body is never read.
/// </summary>
public class LineUnlinkAPI : AppAPI {

    private System.Action<AppAPI> mSucceedCallback;

    public LineUnlinkAPI(global::BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session) {
        mPath = "/auth/lineunlink";
    }

    public void RegisterCallback(System.Action<AppAPI> succeedCallback, System.Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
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
