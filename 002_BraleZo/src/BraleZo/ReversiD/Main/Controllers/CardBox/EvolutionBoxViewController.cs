/*
 * Lists the player's evolution items and lets the player sell them for gold. The item list is
 * fetched once from EvolutionItemBoxListAPI under a scene lock, cached, and the view is rebuilt
 * from the cache on every appear. Tapping an item opens a count input alert. A confirmed positive
 * count goes through a local stock check and then EvolutionItemBoxSaleAPI, whose result updates
 * the user's gold, the cached list and the view. On destroy, the loaded material of every item in
 * the list is unloaded by id.
 */
using System;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.CardBox;
using pumpkin.display;
using pumpkin.events;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
	public class EvolutionBoxViewController : AppViewController
	{
		private MutableEvolutionItemBoxListModel	mBoxList;

		private EvolutionBoxView					mEvolutionBoxView_mc;

		public EvolutionBoxViewController( DisplayObjectContainer container ) : base( container )
		{
			Content							= global::Content.EVOLUTION_BOX;
			Title							= "進化アイテム";
		}

		override public void Appear( bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null )
		{
			base.Appear( animated, destinationContent, navigationOptions );
			if( mBoxList == null ) {
				RetrieveEvolutionItemBoxList();
			} else {
				AddEvolutionBoxView();
			}
		}

		public override void Disappear( bool animated )
		{
			RemoveEvolutionBoxView();
			base.Disappear( animated );
		}

		public override void Destroy ()
		{
			RemoveEvolutionBoxView();
			if( mBoxList != null ) {
				// Runs only if the list was ever loaded. Items come from the cached list, so
				// materials for items no longer in it are not reached here.
				mBoxList.All.ForEach( item => AssetBundleUtils.UnloadEvItemMaterial( item.Id ) );
			}
			base.Destroy ();
		}

		private void RetrieveEvolutionItemBoxList()
		{
			var api							= new EvolutionItemBoxListAPI( UserManager.Instance.Session );
			api.RegisterCallback( ( AppAPI sender, MutableEvolutionItemBoxListModel list ) => {
				MainScene.Instance.Unlock();
				mBoxList					= list;
				AddEvolutionBoxView();
			},
			( AppAPI sender, APIError apiError ) => {
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError( CameraHelper.AlertLayer, apiError );
			} );
			MainScene.Instance.Lock( true );
			api.Send();
		}

		private void AddEvolutionBoxView()
		{
			RemoveEvolutionBoxView();
			mEvolutionBoxView_mc					= new EvolutionBoxView( mBoxList, ( ImmutableEvolutioItemModel item ) => { ShowSaleCountInputAlert( item ); } );
			mView_mc.addChild( mEvolutionBoxView_mc );
		}

		private void RemoveEvolutionBoxView()
		{
			if( mEvolutionBoxView_mc != null ) {
				mEvolutionBoxView_mc.Destroy();
				mView_mc.removeChild( mEvolutionBoxView_mc );
				mEvolutionBoxView_mc					= null;
			}
		}

		private void ShowSaleCountInputAlert( ImmutableEvolutioItemModel item )
		{
			// Declared before assignment so the callback can read the alert's positive choice and
			// count after it closes.
			SaleEvoItemInputAlert alert		= null;
			alert	= AlertsFactory.CreateSaleEvoItemInput( CameraHelper.AlertLayer, item.Name, item.SalePrice, ( IAlert sender, int index ) =>
			{
				// Cancels and zero counts send nothing.
				if( alert.IsSelectPositive == true && alert.Count > 0 ) {
					Sale( item, alert.Count );
				}
			} );
		}

		private void Sale( ImmutableEvolutioItemModel item, int count )
		{
			// Example: with 3 in stock, a request for 5 shows the invalid-input alert, while a
			// request for 3 is sent.
			if( item.Count < count ) {
				AlertsFactory.CreateInvalidInputEvoItem( CameraHelper.AlertLayer );
			} else {
				var api							= new EvolutionItemBoxSaleAPI( UserManager.Instance.Session );
				api.RegisterCallback( ( AppAPI sender, ImmutableEvolutioItemSaleResultModel result ) => {
					AudioManager.PlayAudioEvent( "sfx_sys009", false );
					UserManager.Instance.UpdateEvolutionResult( result.Gold.After );
					// The cached list is updated before the result alert, and the view is reloaded
					// only when that alert is dismissed.
					mBoxList.Update( result );
					MainScene.Instance.Unlock();
					AlertsFactory.CreateSaleEvolutionItemResult(
						CameraHelper.AlertLayer, item.Name, count, result.Gold.Before, result.Gold.After, ( IAlert s , int index ) => mEvolutionBoxView_mc.Reload() );
				},
				( AppAPI sender, APIError apiError ) => {
					MainScene.Instance.Unlock();
					AlertsFactory.CreateAPIError( CameraHelper.AlertLayer, apiError );
				} );
				MainScene.Instance.Lock( true );
				api.Send( item.Id, count );
			}
		}
	}
}
