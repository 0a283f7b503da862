/*
 * Posts call_from and call_to to "/member/pageview"; it takes no callbacks and ignores the
 * outcome.
 */
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;

//ページビュー送信
public class PageViewAPI : AppAPI
{
    public PageViewAPI(ImmutableSessionModel session) : base(session)
    {
        mIgnoreAppAPIEvent = true;
        mPath = "/member/pageview";
    }

    public void Send(string callFrom, string callTo)
    {
        UnityEngine.Debug.Log("PageViewAPI.Send\ncall_from: " + callFrom + "\ncall_to: " + callTo);
        // A null call_from is left out of the request, while a null call_to is sent as "unknown",
        // so call_to is always present.
        if (callFrom != null) mRequestData["call_from"] = callFrom;
        if (callTo == null) callTo = "unknown";
        mRequestData["call_to"] = callTo;
        base.Send();
    }

    protected override void OnSucceed(JSONNode data)
    {
        
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
