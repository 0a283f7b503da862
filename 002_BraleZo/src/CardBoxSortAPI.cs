/*
 * Posts a card box sort order to "/cardbox/sort". Send writes the lower-cased enum name into the
 * request data before calling the base Send. SendSortOrder does the same on a new instance without
 * registering any callbacks.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;

using SimpleJSON;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

public class CardBoxSortAPI : AppAPI
{
    private Action<AppAPI> mSucceedCallback;

    public CardBoxSortAPI( ImmutableSessionModel session ) : base ( session )
    {
        mPath = "/cardbox/sort";
    }

    public static void SendSortOrder( ImmutableSessionModel session, CardSort sortOrder )
    {
        var api = new CardBoxSortAPI( session );
        // No callback is registered on this instance, so its success result goes nowhere.
        api.Send( sortOrder );
    }

    public void RegisterCallback( Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback )
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send( CardSort newSortOrder )
    {
        // The value sent is the enum member's name, not its numeric value.
        mRequestData["card_sort_order"] = newSortOrder.ToString().ToLower();
        Send();
    }

    protected override void OnSucceed( JSONNode node )
    {
        if ( mSucceedCallback != null )
        {
            mSucceedCallback( this );
        }
    }

    protected override void OnFailure( APIError error )
    {

    }
}
