/*
 * Redeems a serial code at "/member/serialcode". Send puts the code in the request data under
 * "serialcode" and sends it. A successful response is wrapped in an ImmutableSerialCodeDistModel
 * for the registered callback.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

public class SerialCodeAPI : AppAPI
{
    private Action<AppAPI, ImmutableSerialCodeDistModel> mSucceedCallback;
    private string mNewName;

    public SerialCodeAPI( ImmutableSessionModel session ) : base ( session )
    {
        mPath = "/member/serialcode";
    }

    public void RegisterCallback(
        Action<AppAPI, ImmutableSerialCodeDistModel> succeedCallback,
        Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send( string code )
    { 
        mRequestData["serialcode"] = code;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The model is only built once a callback is known to exist, so a request sent without
            // registration ignores the response.
            ImmutableSerialCodeDistModel serialCodeDistModel = null;

            serialCodeDistModel = new ImmutableSerialCodeDistModel( node );
            mSucceedCallback(this, serialCodeDistModel);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
