/*
 * Tells "/member/readpush" which push_id was read. It takes no callbacks and only logs the
 * outcome: the response on success, and the error as a warning on failure.
 */
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;

//Push読込み済み
public class ReadPushNotificationAPI : AppAPI
{
    public ReadPushNotificationAPI(ImmutableSessionModel session) : base(session)
    {
        mIgnoreAppAPIEvent = true;
        mPath = "/member/readpush";
    }

    public void Send(string push_id)
    {
        mRequestData["push_id"] = push_id;
        base.Send();
    }

    protected override void OnSucceed(JSONNode data)
    {
        Debug.Log("succeed." + data.ToString());
    }

    protected override void OnFailure(APIError error)
    {
        Debug.LogWarning("error: " + error.ToString());
    }
}
