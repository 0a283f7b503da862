/*
 * Lets the player choose a new leader card for one deck. It shows that deck in a
 * DeckChangeLeaderView, scaled to a given width and placed so the deck view lines up with a given
 * global position. A long touch opens the card's detail modal. A short touch copies the deck, sets
 * the touched card as leader and sends the copy through SetDeckAPI. On success it writes the copy
 * into the shared deck list, updates the user's leader card if this deck was the last one used,
 * and pops the screen.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.Deck;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
	public class DeckChangeLeaderViewController : AppViewController
	{
		//--------------------------------------
		// MEMBER METHODS
		//--------------------------------------
		public DeckChangeLeaderViewController(AppDisplayObjectContainer container, MutableCardDeckListModel deckList, int deckNo, float deckViewWidth, Vector2 deckViewPosition, float assetY)
			: base(container)
		{
			Content = Content.DECK_CHANGE_LEADER;
			Title = "リーダー変更";
			
			mDeckViewWidth = deckViewWidth;
			mDeckViewPosition = deckViewPosition;

			mDeckList = deckList;
			// The 1-based deck number is stored as a 0-based index into mDeckList.
			mDeckIndex = deckNo - 1;
		}
		
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN)
		{
			base.Appear(animated, destinationContent);
			AddChangeLeaderView();
		}

		public override void Disappear(bool animated)
		{
			RemoveChangeLeaderView();
			base.Disappear(animated);
		}
		
		public override void Destroy()
		{
			RemoveChangeLeaderView();
			base.Destroy();
		}
		
		private void RegisterEditDeck(MutableCardDeckModel editDeck)
		{
			SetDeckAPI api = new SetDeckAPI(UserManager.Instance.Session);
			api.RegisterCallback(
				(AppAPI sender, ImmutableCardDeckModel deck) => {
					MainScene.Instance.Unlock();
					
					// The shared list is changed in place only after the server accepts the deck.
					mDeckList.ChangeCardDeck(editDeck);
					// The user's leader card is updated only when the edited deck is the last one
					// used.
					if(mDeckList.LastUseDeckNo == editDeck.No)
					{
						UserManager.Instance.UpdateLeaderCard(editDeck.LeaderCard);
					}
					
					NavigationController.PopViewController();
				},
				(AppAPI sender, APIError apiError) => {
					MainScene.Instance.Unlock();
					
					AlertsFactory.CreateAPIError(
						CameraHelper.AlertLayer,
						apiError,
						(IAlert alert, int index) => {},
						"閉じる"
					);
				}
			);
			MainScene.Instance.Lock(true);
			api.Send(editDeck);
		}
		
		private void AddChangeLeaderView()
		{
			RemoveChangeLeaderView();
			mChangeLeaderView_mc = new DeckChangeLeaderView(
				mDeckList[mDeckIndex],
				(sender, selectedIndex, isLongTouch)=> {
					if(isLongTouch)
					{
						ImmutableCardModel card = mDeckList[mDeckIndex][selectedIndex];
						// After the detail modal closes, only the touched card's slot is reloaded.
						PresentModalCardDetailView(card as MutableCardModel, true, ()=>{ mChangeLeaderView_mc.ReloadAtIndex(selectedIndex); });
					}
					else
					{
						// The change is made on a copy, so mDeckList stays unchanged if the
						// request fails.
						MutableCardDeckModel editDeck = mDeckList[mDeckIndex].MutableCopy();
						
						// リーダーを変更する
						string uqId = editDeck[selectedIndex].UqId;
						editDeck.ChangeLeaderCard(uqId);
						
						RegisterEditDeck(editDeck);
					}
				}
			);
			
			// The scale is uniform and comes from the target width; for example, a 640-wide view
			// with a deckViewWidth of 320 gets a scale of 0.5.
			float scale = mDeckViewWidth / mChangeLeaderView_mc.width;
			mChangeLeaderView_mc.scaleY = mChangeLeaderView_mc.scaleX = scale;
			
			mView_mc.addChild(mChangeLeaderView_mc);
			
			// The position is converted after the view is added and scaled, so the deck view
			// parent's final transform maps the global point into local coordinates.
			Vector2 localPosition = mChangeLeaderView_mc.mDeckView_mc.parent.globalToLocal(mDeckViewPosition);
			mChangeLeaderView_mc.SetPosition(localPosition);
		}
		
		private void RemoveChangeLeaderView()
		{
			if(mChangeLeaderView_mc != null)
			{
				mChangeLeaderView_mc.Destroy();
				mView_mc.removeChild(mChangeLeaderView_mc);
				mChangeLeaderView_mc = null;
			}
		}
		
		//--------------------------------------
		// INSTANCE VALIABLES
		//--------------------------------------
		
		private MutableCardDeckListModel mDeckList;
		private int mDeckIndex;
		
		//--------------------------------------
		// ACCESSORS
		//--------------------------------------
		public DeckChangeLeaderView mChangeLeaderView_mc;
		
		private float mDeckViewWidth;
		private Vector2 mDeckViewPosition;
	}
}
