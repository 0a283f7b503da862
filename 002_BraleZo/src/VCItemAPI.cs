/*
 * Runs one virtual currency item action chosen by an item id. It builds the request path from that
 * id, marks the call as a transaction, and hands the reply plus the id to a result model for the
 * success handler.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class VCItemAPI : AppAPI
{
	private Action<AppAPI, ImmutableVCResultModel> mSucceedCallback;
	private VCItemId mItemId;

	public VCItemAPI(ImmutableSessionModel session, VCItemId itemId) : base(session)
	{
		mItemId = itemId;
		// The enum name is lowercased, so a member named AbcItem would give "/vc/abcitem".
		mPath = "/vc/" + itemId.ToString().ToLower();
		UseTransaction = true;
	}

	public void RegisterCallback(Action<AppAPI, ImmutableVCResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// The stored item id goes with the reply, so the result model knows which action
			// produced it.
			ImmutableVCResultModel model = new ImmutableVCResultModel(mItemId, node);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
