/// <summary>
/// Requests /common/getstaticdata with session use turned off and plain text allowed, both flags
/// being read by AppAPI. The success callback receives the unparsed reply node. Sending goes
/// through the inherited Send.
/// </summary>
public class GetStaticDataAPI : AppAPI {

    private System.Action<AppAPI, SimpleJSON.JSONNode> mSucceedCallback;

    public GetStaticDataAPI()
        : base() {
        mPath = "/common/getstaticdata";
        mRequireSession = false;
        mAllowedPlainText = true;
    }

    public void RegisterCallback(System.Action<AppAPI, SimpleJSON.JSONNode> succeedCallback, System.Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node) {
        if (mSucceedCallback != null) {
            mSucceedCallback(this, node);
        }
    }

    protected override void OnFailure(APIError error) {
        // NOP
    }
}
