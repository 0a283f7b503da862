/*
 * Requests the PvP battle history for a session from /pvpbattle/history. A successful response
 * becomes an ImmutablePvPBattleHistoryListModel that is handed to the success callback.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;

public class PvPBattleHistoryAPI : AppAPI
{
    #region Constructor
    public PvPBattleHistoryAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/pvpbattle/history";
    }
    #endregion

    System.Action<AppAPI, ImmutablePvPBattleHistoryListModel> mSucceedCallback;

    public void RegisterCallback(System.Action<AppAPI, ImmutablePvPBattleHistoryListModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        this.mSucceedCallback = succeedCallback;
        this.mFailureCallback = failureCallback;		
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node)
    {
        // Without a registered success callback, the response is dropped and the list model is
        // never built.
        if (mSucceedCallback != null)
        {
            var model = new ImmutablePvPBattleHistoryListModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }

}
