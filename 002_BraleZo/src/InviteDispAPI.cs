/*
 * Fetches invite display data for a session from /member/invitedisp. On success it wraps the
 * response in a MutableInviteDispModel for the registered callback.
 */
using System;
using SimpleJSON;
using pumpkin.events;
using BraleZo.ReversiD.Main.Models;

public class InviteDispAPI : AppAPI
{
    #region Constructor
    public InviteDispAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session)
        : base(session)
    {
        this.mPath = "/member/invitedisp";
    }
    #endregion

    System.Action<AppAPI, MutableInviteDispModel> mSucceedCallback;
    public void RegisterCallback(System.Action<AppAPI, MutableInviteDispModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        this.mSucceedCallback = succeedCallback;
        this.mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        // No model is built when no success callback was registered, and OnFailure adds no
        // handling of its own.
        if (mSucceedCallback != null)
        {
            var model = new MutableInviteDispModel(node);
            this.mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {

    }

}
