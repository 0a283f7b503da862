/*
 * Requests recovery of a PvP battle between an owner and an opponent user id, and rebuilds the
 * battle start model from the response. It keeps its own single-argument callbacks and calls the
 * failure one from OnFailure rather than setting mFailureCallback.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class PvPBattleRecoveryAPI : AppAPI
{
    private Action<ImmutablePvPBattleStartModel> _success;
    private Action<APIError> _error;

    public PvPBattleRecoveryAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/pvpbattle/recovery";
    }

    /// <summary>
    /// Either callback may be null. Each one is checked only at the moment it would be called.
    /// </summary>
    public void RegisterCallback(Action<ImmutablePvPBattleStartModel> succeedCallback, Action<APIError> failureCallback)
    {
        _success = succeedCallback;
        _error = failureCallback;
    }

    public void Send(string owner_user_id, string opponent_user_id)
    {
        mRequestData["owner_user_id"] = owner_user_id;
        mRequestData["opponent_user_id"] = opponent_user_id;

        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (_success == null) // nullならコールバックしない（リトライ失敗時に使う）
            return;

        _success(new ImmutablePvPBattleStartModel(node));
    }

    protected override void OnFailure(APIError error)
    {
        if (_error == null) // nullならコールバックしない（リトライ失敗時に使う）
            return;

        _error(error);
    }
}
