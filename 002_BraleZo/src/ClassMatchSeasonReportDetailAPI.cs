/*
 * Fetches the detailed class match report for one season. Send writes the season string and calls
 * the base Send, and OnSucceed wraps the response in an ImmutableSeasonReportDetailModel.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class ClassMatchSeasonReportDetailAPI : AppAPI
{
	public ClassMatchSeasonReportDetailAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/classmatch/reportdetail";
	}
	
	public void RegisterCallback (Action<AppAPI, ImmutableSeasonReportDetailModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}
	
	public void Send (string season)
	{
		mRequestData ["season"] = season;
		Send ();
	}
	
	protected override void OnSucceed (JSONNode data)
	{
		if (mSucceedCallback != null) {
			// The model is built only when a callback is registered; otherwise the response is not
			// parsed at all.
			ImmutableSeasonReportDetailModel seasonReport = new ImmutableSeasonReportDetailModel (data);
			mSucceedCallback (this, seasonReport);
		}
	}
	
	protected override void OnFailure (APIError error)
	{
		
	}
	
	private Action<AppAPI, ImmutableSeasonReportDetailModel> mSucceedCallback;
}
