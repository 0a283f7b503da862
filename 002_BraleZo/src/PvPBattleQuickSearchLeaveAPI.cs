/*
 * Tells the server to leave quick-search matching for a given ticket. The static Send builds a
 * fresh instance with no callbacks and sends it, leaving the response unobserved. The instance
 * Send needs a ticket from an earlier quick search.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;
using UnityEngine;

public class PvPBattleQuickSearchLeaveAPI : AppAPI
{
    private Action<AppAPI> mSucceedCallback;

    public PvPBattleQuickSearchLeaveAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/pvpbattle/quicksearchleave";
        mIsMathingAPI = true;
    }

    /// <summary>
    /// マッチング待ち画面を後回しにしたときにマッチングを中断するために使用します
    /// </summary>
    /// <param name="session"></param>
    /// <param name="ticket"></param>
    public static void Send(ImmutableSessionModel session, string ticket)
    {
        // A null ticket returns silently here, whereas the instance Send logs an error for the
        // same case.
        if (ticket == null)
        {
            // PvP準備中に強制終了したときなどはticketがないことがあります
            return;
        }

        // No callbacks are registered on this instance, so OnSucceed finds a null callback and the
        // response is dropped.
        var api = new PvPBattleQuickSearchLeaveAPI(session);
        api.Send(ticket);
    }

	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string ticket)
    {
        if (ticket == null)
        {
            Debug.LogError("ticket is invalid.\n");
            return;
        }

        mRequestData["ticket"] = ticket;
        base.Send();

    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
