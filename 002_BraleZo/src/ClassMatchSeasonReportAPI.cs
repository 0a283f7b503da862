/*
 * Fetches the class match season report list. There is no Send overload and no request data is
 * written here, so the request carries only its path. The response becomes an
 * ImmutableSeasonReportListModel for the callback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class ClassMatchSeasonReportAPI : AppAPI
{
	public ClassMatchSeasonReportAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/classmatch/report";
	}
	
	public void RegisterCallback (Action<AppAPI, ImmutableSeasonReportListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}

	protected override void OnSucceed (JSONNode data)
	{
		if (mSucceedCallback != null) {
			ImmutableSeasonReportListModel seasonReport = new ImmutableSeasonReportListModel (data);
			mSucceedCallback (this, seasonReport);
		}
	}
	
	protected override void OnFailure (APIError error)
	{
		
	}
	private Action<AppAPI, ImmutableSeasonReportListModel> mSucceedCallback;
}
