/*
 * Turns protection on or off for one card. Send keeps the card uqid and the requested state, and
 * on success the callback gets those same stored values back; the response body is not read.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;

public class CardBoxProtectAPI : AppAPI
{
	public CardBoxProtectAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/cardbox/protect";
	}
	
	public void Send (string uqId, bool isProtect)
	{
		this.mUqId = uqId;
		this.mIsProtect = isProtect;
		
		mRequestData ["card_uqid"] = mUqId;
		// The flag goes out as the text "true" or "false", not as a JSON boolean.
		mRequestData ["switch"] = !mIsProtect ? "false" : "true";
		
		Send ();
	}
	
	public void RegisterCallback (Action<AppAPI, string, bool> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}

	protected override void OnSucceed (JSONNode node)
	{
		if (mSucceedCallback != null) {
			mSucceedCallback (this, mUqId, mIsProtect);
		}
	}
	
	protected override void OnFailure (APIError error)
	{
		
	}
	
	private Action<AppAPI, string, bool> mSucceedCallback;
	private string mUqId;
	private bool mIsProtect;
}
