/// <summary>
/// Requests gacha status from /gacha/status, with plain-text responses allowed and no session
/// argument. On success it builds an ImmutableGachaStatusModel from the response and passes it to
/// the registered success callback.
/// </summary>
public class GachaStatusAPI : AppAPI
{



    #region Constructor;
    public GachaStatusAPI()
    {
        this.mPath = "/gacha/status";
        this.mAllowedPlainText = true;
    }
    #endregion;

    System.Action<AppAPI, global::BraleZo.ReversiD.Main.Models.ImmutableGachaStatusModel> mSucceedCallback;
    public void RegisterCallback(System.Action<AppAPI, global::BraleZo.ReversiD.Main.Models.ImmutableGachaStatusModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        this.mSucceedCallback = succeedCallback;
        this.mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(SimpleJSON.JSONNode data)
    {
        if (this.mSucceedCallback != null)
        {
            var model = new global::BraleZo.ReversiD.Main.Models.ImmutableGachaStatusModel(data);
            this.mSucceedCallback(this, model);
        }
    }

    /// <summary>
    /// The failure callback is only stored in the inherited field; this override adds nothing.
    /// </summary>
    protected override void OnFailure(APIError error)
    {

    }
}
