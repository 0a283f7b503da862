/*
 * Loads cup information with no request data written here. When a success callback is registered,
 * it builds a CupInfoModel from the response for it; without one, the response is not parsed.
 */
using System;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using BraleZo.ReversiD.Main.Models;

public class CupInfoAPI : AppAPI
{
	public CupInfoAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/cup/info";
	}
	
	public void RegisterCallback (Action<AppAPI, CupInfoModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}
	
	protected override void OnSucceed (JSONNode node)
	{
		if (mSucceedCallback != null) {
			CupInfoModel info = new CupInfoModel (node);
			mSucceedCallback (this, info);
		}
	}
	
	protected override void OnFailure (APIError error)
	{
		
	}
	
	private Action<AppAPI, CupInfoModel> mSucceedCallback;
}
