/*
 * Updates one progress entry at "/member/liliaprogress". Send writes the LiliaStatusBit's integer
 * value as lilia_no along with the new string value, and on success the callback receives an
 * ImmutableLiliaProgressModel built from the response.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Common;

//ユーザーのリリアンケート回答状況更新
public class LiliaProgressAPI : AppAPI
{
    private Action<AppAPI, ImmutableLiliaProgressModel> mSucceedCallback;

    public LiliaProgressAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/member/liliaprogress";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableLiliaProgressModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(LiliaStatusBit bit, string newValue)
    {
        // The enum is cast directly, so a member whose value is 4 is sent as lilia_no 4; its name
        // plays no part.
        mRequestData["lilia_no"].AsInt = (int)bit;
        mRequestData["value"] = newValue;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            ImmutableLiliaProgressModel liliaProgress = new ImmutableLiliaProgressModel(node);
            mSucceedCallback(this, liliaProgress);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
