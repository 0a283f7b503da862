/*
 * Loads the deck list for one deck type. Every Send path runs through the overridden Send, which
 * waits briefly in a coroutine, attaches card parameters from APICardCache, and then calls the
 * base Send. The response is reworked in a second coroutine, with its card list replaced through
 * APICardCache and a DeckValidator built for the stored deck type, each on a later frame.
 */
using System;
using System.Collections;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using UnityEngine;
using BraleZo.ReversiD.Main.Models;

public class DeckListAPI : AppAPI
{
	public DeckListAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/deck/list";
	}
	
	public override void Send ()
	{
		// not call base Send() directly for card delay.
		UnityUtils.StartCoroutine (WaitThenSend ());
	}
	
	public void Send (DeckType targetDeckType, bool withCanEvolutionFlag, bool withTrialDeck = false)
	{
		mDeckType = targetDeckType;
		mRequestData ["with_can_evolution_flag"].AsBool = withCanEvolutionFlag;
		mRequestData ["with_trial_deck"].AsBool = withTrialDeck;
		Send ();
	}
	
	/// <summary>
	/// This overload writes no flags; it only records the deck type before sending.
	/// </summary>
	public void Send (DeckType targetDeckType)
	{
		mDeckType = targetDeckType;
		Send ();
	}
	
	public void RegisterCallback (Action<AppAPI, DeckValidator> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}
	
	protected override void OnSucceed (JSONNode node)
	{
		if (mSucceedCallback != null) {
			UnityUtils.StartCoroutine (Parse (node));
		}
	}
		
	protected override void OnFailure (APIError error)
	{
	}
	private Action<AppAPI, DeckValidator> mSucceedCallback;
	private DeckType mDeckType = DeckType.NORMAL;
	
	private IEnumerator WaitThenSend ()
	{
		yield return new WaitForSeconds (0.03f);
		// This runs after the delay, so the clock value is the one at send time, not at the Send
		// call.
		mRequestData ["card"] = APICardCache.CreateRequestParams (APIClock.Instance.Now);
		base.Send ();
	}
	
	private IEnumerator Parse (JSONNode node)
	{
		yield return new WaitForEndOfFrame ();
		// The card array under card_box is replaced with what APICardCache.CreateResponseCards
		// returns for it and AppAPI.LastServerTime before DeckValidator reads the node.
		node["card_box"]["card"] = APICardCache.CreateResponseCards (node["card_box"]["card"].AsArray, AppAPI.LastServerTime);
		
		yield return new WaitForEndOfFrame ();
		
		DeckValidator list = new DeckValidator (mDeckType, node);
		
		yield return new WaitForEndOfFrame ();
		mSucceedCallback (this, list);
		
		yield return null;
	}
}
