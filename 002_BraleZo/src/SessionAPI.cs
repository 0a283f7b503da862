/// <summary>
/// Opens a session at /auth/session from a device uuid. It sends an MD5 checksum of the uuid
/// followed by the salt, then turns the reply into an ImmutableSessionModel for the success
/// callback. It uses the base constructor that takes no session, and sets mIgnoreAppVersionUpdate
/// for AppAPI to read.
/// </summary>
public class SessionAPI : AppAPI {

    private System.Action<AppAPI, global::BraleZo.ReversiD.Models.ImmutableSessionModel> mSucceedCallback;

    public SessionAPI()
        : base() {
        mPath = "/auth/session";
        mIgnoreAppVersionUpdate = true;
    }

    public void RegisterCallback(System.Action<AppAPI, global::BraleZo.ReversiD.Models.ImmutableSessionModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string uuid, string salt, string pushToken, bool forceCreate = false) {
        if (pushToken != null) {
            mRequestData["push_token"] = pushToken;
        }
        mRequestData["uuid"] = uuid;
        mRequestData["os_version"] = UnityEngine.SystemInfo.operatingSystem;

        // MD5 hash
        var messageBytes = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(uuid + salt);
        var hashAlgorithm = new System.Security.Cryptography.MD5CryptoServiceProvider();
        var hashBytes = hashAlgorithm.ComputeHash(messageBytes);
        var buffer = new System.Text.StringBuilder();
        // Each hash byte becomes two lowercase hex digits (byte 10 gives "0a"), so the 16-byte MD5
        // digest always yields a 32-character cs value.
        for (int i = 0; i < hashBytes.Length; i++) {
            buffer.Append(hashBytes[i].ToString("x2"));
        }
        mRequestData["cs"] = buffer.ToString();
        // forceCreate defaults to false and is stored as a JSON boolean through AsBool. push_token
        // above is only added for a non-null token.
        mRequestData["force_create"].AsBool = forceCreate;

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
