/*
 * Loads a stored deck into one of the player's card decks through "/stockdeck/load". Send records
 * the card box and the target deck. On success the response becomes a new CardDeckModel of the
 * target's type, resolved against that card box, with the target's Info copied over.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD
{
	public class StockDeckLoadAPI : AppAPI
	{
		private System.Action<AppAPI, CardDeckModel> mSucceedCallback;
		private ICardDeck mTargetDeck;
		private ICardBox mCardBox;
		
		public StockDeckLoadAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/stockdeck/load";
		}
		public void RegisterCallback(System.Action<AppAPI,CardDeckModel> succeedCallback,System.Action<AppAPI,APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		public void Send(ICardBox cardBox, ICardDeck cardDeck, IStockDeck stockDeck)
		{
			mCardBox = cardBox;
			mTargetDeck = cardDeck;
						
			// Only non-NORMAL decks send a deck_type, as the lower-cased enum name. A NORMAL deck
			// sends no deck_type key at all.
			if(mTargetDeck.Type != DeckType.NORMAL){
				mRequestData["deck_type"] = mTargetDeck.Type.ToString().ToLower();
			}
			mRequestData["deck_no"].AsInt = mTargetDeck.No;
			mRequestData["deck_id"].AsInt = stockDeck.Id;
			
			Send();
		}
		protected override void OnSucceed (JSONNode node)
		{
			if(mSucceedCallback == null ){
				return;
			}	
			
			CardDeckModel deckModel  = new CardDeckModel(mTargetDeck.Type, node, mCardBox);
			deckModel.Info = mTargetDeck.Info;
			
			mSucceedCallback(this, deckModel);
		}
		protected override void OnFailure (APIError error)
		{
		}
	}
}
