/*
 * Loads the card box from /cardbox/list and uses APICardCache on both the request and the reply.
 * Every send goes through the Send override, which attaches cached card parameters for the current
 * clock time. The reply is then parsed in a coroutine spread over several frames.
 */
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;
using System.Collections;
using UnityEngine;

public class CardBoxAPI : AppAPI
{
	private Action<AppAPI, CardBoxModel> mSucceedCallback;

	public CardBoxAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/cardbox/list";
	}

	public override void Send()
	{
		mRequestData["card"] = APICardCache.CreateRequestParams(APIClock.Instance.Now);
		base.Send();
	}

	public void Send(bool withCanEvolutionFlag)
	{
		// This calls the override rather than the base Send, so the cached card parameters are
		// attached here too.
		mRequestData["with_can_evolution_flag"].AsBool = withCanEvolutionFlag;
		Send();
	}

	public void RegisterCallback(Action<AppAPI, CardBoxModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			UnityUtils.StartCoroutine(Parse(node));
		}
	}

	protected override void OnFailure(APIError error)
	{
	}

	private IEnumerator Parse(JSONNode node)
	{
		yield return new WaitForEndOfFrame();
		// The reply's card array is replaced by what the cache rebuilds from it using the last
		// server time, and this happens before the model reads it.
		node["card_box"]["card"] = APICardCache.CreateResponseCards(node["card_box"]["card"].AsArray, AppAPI.LastServerTime);
		yield return new WaitForEndOfFrame();
		CardBoxModel list = new CardBoxModel(node);
		yield return new WaitForEndOfFrame();
		// The callback field is read again here, frames after the null check in OnSucceed, so
		// whatever callback is registered at this point is the one that runs.
		mSucceedCallback(this, list);
		yield return null;
	}
}
