/*
 * Sends a new user comment to "/member/changecomment" and, once OnSucceed runs, gives the caller
 * back the comment it sent rather than anything read from the response.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;

//コメント更新
public class ChangeCommentAPI : AppAPI
{
    private Action<AppAPI, string> mSucceedCallback;
    /// <summary>
    /// Holds the comment from the latest Send so OnSucceed can report it back; it goes out
    /// unchanged, unlike ChangeNameAPI, which strips newlines.
    /// </summary>
    private string mNewComment = "";

    public ChangeCommentAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/member/changecomment";
    }

    public void RegisterCallback(Action<AppAPI, string> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string newComment)
    {
        mNewComment = newComment;
        mRequestData["user_comment"] = newComment;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            mSucceedCallback(this, mNewComment);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
