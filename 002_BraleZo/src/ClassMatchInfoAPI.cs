/*
 * Loads class match info and builds an ImmutableClassMatchInfoModel from the response, without
 * writing any request data here.
 */
using System;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Caches;
using SimpleJSON;
using BraleZo.ReversiD.Main.Models;

public class ClassMatchInfoAPI : AppAPI
{
	public ClassMatchInfoAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/classmatch/info";
	}
	
	public void RegisterCallback (Action<AppAPI, ImmutableClassMatchInfoModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}
	
	protected override void OnSucceed (JSONNode node)
	{
		if (mSucceedCallback != null) {
			// APIClock.Instance.Now is read when the response is handled, so the model's time
			// reference is the moment of parsing rather than of sending.
			ImmutableClassMatchInfoModel info = new ImmutableClassMatchInfoModel (APIClock.Instance.Now,node);
			mSucceedCallback (this, info);
		}
	}
	
	protected override void OnFailure (APIError error)
	{
		
	}
	
	private Action<AppAPI, ImmutableClassMatchInfoModel> mSucceedCallback;
}
