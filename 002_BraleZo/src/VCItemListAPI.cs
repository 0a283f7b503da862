/*
 * Fetches the list of virtual currency items and parses the whole reply into an item list model.
 * That model goes to the success handler that RegisterCallback stored before the request.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class VCItemListAPI : AppAPI
{
	private Action<AppAPI, ImmutableVCItemListModel> mSucceedCallback;

	public VCItemListAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/vc/itemlist";
	}

	public void RegisterCallback(Action<AppAPI, ImmutableVCItemListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		// If no success handler is set, the reply is ignored.
		if (mSucceedCallback != null)
		{
			ImmutableVCItemListModel model = new ImmutableVCItemListModel(node);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
