/*
 * Posts one card's unique id to /cardbox/check. The reply body is not read, and the callback
 * receives the id that was sent.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class CardBoxCheckAPI : AppAPI
{
	private Action<AppAPI, string> mSucceedCallback;

	private string mUqId;

	public CardBoxCheckAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/cardbox/check";
	}

	public void Send(string uqId)
	{
		// Kept so the success callback can report it; a later Send on the same instance overwrites
		// it.
		mUqId = uqId;
		mRequestData["card_uqid"] = mUqId;
		Send();
	}

	public void RegisterCallback(Action<AppAPI, string> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			mSucceedCallback(this, mUqId);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
