/*
 * Posts first-play log entries to "/member/firstplaylog". Send uses the FirstPlayLogId's integer
 * value as log_id, and the three helper methods write the fixed log ids 6, 7 and 8 along with
 * their question fields. Whichever path is taken, the success callback receives the raw response
 * node.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;

//初回プレイログ送信
public class FirstPlayLogAPI : AppAPI
{
    private Action<AppAPI, JSONNode> mSucceedCallback;
    private string mNewName = "";

    public FirstPlayLogAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/member/firstplaylog";
    }

    public void RegisterCallback(Action<AppAPI, JSONNode> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(FirstPlayLogId id)
    {
        mRequestData["log_id"].AsInt = (int)id;
        Send();
    }

    public void SendWithTribeTestSkipQuestionNo(int questionNo)
    {
        mRequestData["log_id"].AsInt = 6;
        mRequestData["question_no"].AsInt = questionNo;
        Send();
    }

    public void SendWithTribeTestResult(int resultId)
    {
        mRequestData["log_id"].AsInt = 7;
        mRequestData["question_result"].AsInt = resultId;
        Send();
    }

    public void SendWithTribeTestEnd(int recommendedResultId, int selectedResultId, int skipQuestionNo = 0)
    {
        // With recommendedResultId 3 and selectedResultId 5, the request holds log_id 8,
        // question_result 3 and question_select 5. With recommendedResultId 0, it sends
        // question_no set to skipQuestionNo (0 by default) in place of question_result.
        mRequestData["log_id"].AsInt = 8;
        if (recommendedResultId > 0)
        {
            mRequestData["question_result"].AsInt = recommendedResultId;
        }
        else
        {
            mRequestData["question_no"].AsInt = skipQuestionNo;
        }
        mRequestData["question_select"].AsInt = selectedResultId;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            mSucceedCallback(this, node);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
