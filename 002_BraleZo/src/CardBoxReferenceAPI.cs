/*
 * Fetches the card reference list. No request data is written here, only the path. The response is
 * parsed inside a coroutine, so model construction and the callback fall on separate frames.
 */
using System;
using System.Collections;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using UnityEngine;
using BraleZo.ReversiD.Main.Models;

public class CardBoxReferenceAPI : AppAPI
{
	public CardBoxReferenceAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/cardbox/reference";
	}
	
	public void RegisterCallback (Action<AppAPI, ImmutableCardReferenceListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}
	
	protected override void OnSucceed (JSONNode node)
	{
		if (mSucceedCallback != null) {
			// The callback is checked once here; Parse calls it later without checking again.
			UnityUtils.StartCoroutine (Parse (node));
		}		
	}
	protected override void OnFailure (APIError error)
	{
	}
	private IEnumerator Parse (JSONNode node)
	{
		// Parsing starts only after the end of the frame in which OnSucceed started this
		// coroutine.
		yield return new WaitForEndOfFrame ();
		
		ImmutableCardReferenceListModel reference = new ImmutableCardReferenceListModel (node);
		
		yield return new WaitForEndOfFrame ();
		
		mSucceedCallback (this, reference);
		
		yield return null;
	}
	private Action<AppAPI, ImmutableCardReferenceListModel> mSucceedCallback;
}
