/*
 * Updates one tutorial progress entry at "/member/tutorialprogress" by sending the
 * TutorialStatusBit's integer value and a new string value. On success, it passes an
 * ImmutableTutorialProgressModel built from the response to the callback, following the same shape
 * as LiliaProgressAPI.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Common;

//ユーザーのチュートリアル回答状況更新
public class TutorialProgressAPI : AppAPI
{
    private Action<AppAPI, ImmutableTutorialProgressModel> mSucceedCallback;

    public TutorialProgressAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/member/tutorialprogress";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableTutorialProgressModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(TutorialStatusBit bit, string newValue)
    {
        // The enum is cast directly, so a member whose value is 2 goes out as tutorial_no 2.
        mRequestData["tutorial_no"].AsInt = (int)bit;
        mRequestData["value"] = newValue;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            ImmutableTutorialProgressModel tutorialProgress = new ImmutableTutorialProgressModel(node);
            mSucceedCallback(this, tutorialProgress);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
