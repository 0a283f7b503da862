/*
 * Fetches the enemy deck for a stage and passes the raw response node to the callback without
 * building a model.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Caches;

public class EnemyDeckAPI : AppAPI
{
	public EnemyDeckAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/battle/enemydeck";
		// The reference detail request sets mAllowedPlainText the same way.
		mAllowedPlainText = true;
	}
	
	public void RegisterCallback2 (Action<AppAPI, JSONNode> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}

	public void Send(string stageId)
	{
		// A null or empty stage id throws before anything is written to the request.
		if (String.IsNullOrEmpty (stageId)) {
			throw new Exception("invalid stageId");
		}
		mRequestData ["stage_id"] = stageId;

		Send ();
	}
	
	protected override void OnSucceed (JSONNode node)
	{
		if (mSucceedCallback != null) {
			mSucceedCallback(this, node);
		}
	}

	protected override void OnFailure (APIError error)
	{
		
	}
	
	private Action<AppAPI, JSONNode> mSucceedCallback;
}
