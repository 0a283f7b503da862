/*
 * Submits an invite code to "/member/invited". On success, the registered callback gets both a
 * reward model built from the response and a message string read from it.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

public class InvitedAPI : AppAPI
{
    private Action<AppAPI, string, ImmutableDistRewardsModel> mSucceedCallback;
    private string mInviteCode;

    public InvitedAPI( ImmutableSessionModel session ) : base ( session )
    {
        mPath = "/member/invited";
    }

    public void RegisterCallback(
        Action<AppAPI, string, ImmutableDistRewardsModel> succeedCallback,
        Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send( string inviteCode )
    {
        mInviteCode = inviteCode;
        mRequestData["invite_code"] = mInviteCode;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            var immutableDistRewardsModel = new ImmutableDistRewardsModel(node);
            // The message comes from the "message" key of the same node that fed the reward model.
            // The fixed Japanese text is passed to ParseJSONValue as its third argument.
            var message = AppModel.ParseJSONValue<string>( node, "message", "友達紹介により、星のかけらを手に入れました。" );
            mSucceedCallback( this, message, immutableDistRewardsModel );
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
