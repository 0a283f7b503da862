/*
 * Requests "/member/loginbonus" with no parameters of its own and wraps the response in an
 * ImmutableLoginBonusModel for the success callback.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Common;

//ログインボーナス受け取り
public class LoginBonusAPI : AppAPI
{
    private Action<AppAPI, ImmutableLoginBonusModel> mSucceedCallback;

    public LoginBonusAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/member/loginbonus";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableLoginBonusModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The model is created only when a callback is registered, and always with false as
            // its second argument; this class offers no way to pass true.
            ImmutableLoginBonusModel loginBonus = new ImmutableLoginBonusModel(node, false);
            mSucceedCallback(this, loginBonus);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
