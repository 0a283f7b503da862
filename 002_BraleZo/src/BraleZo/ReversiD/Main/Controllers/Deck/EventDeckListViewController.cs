/*
 * An event version of the deck list that loads the card box and sort-filter SWF bundles under a
 * screen lock before its first build, and adds a footer with complete and rule buttons.
 * mCompletedAppearTask makes later appearances skip the loading and go straight to the base build.
 * The regulation alert opens by itself the first time an area's deck list is shown, and UserPrefs
 * records this per battle area. Complete hands the deck list to the callback at most once.
 */
using System;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers.Deck
{
	public class EventDeckListViewController : DeckListViewController
	{
		private bool mCompletedAppearTask = false;

		private ImmutableBattleAreaModel mBattleArea;

		private Action<MutableCardDeckListModel> mCompleteCallback;

		private EditDeckViewFooter mFooter_mc;

		/// <summary>
		/// The battle area id serves as the special deck key, so the last-used deck is remembered
		/// per area.
		/// </summary>
		public EventDeckListViewController ( DisplayObjectContainer container, MutableCardDeckListModel deckList, ImmutableBattleAreaModel battleArea, Action<MutableCardDeckListModel> completeCallback ) : base ( container, deckList, battleArea.Id )
		{
			mBattleArea     = battleArea;
			mCompleteCallback = completeCallback;
		}

		public override void Appear ( bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null )
		{
			// Sync starts before the base Appear builds any thumbnails; Disappear and Destroy stop
			// it.
			CardThumbnailSpecialInfo.StartSyncEngine ();

			base.Appear ( animated, destinationContent, navigationOptions );
		}

		public override void Disappear ( bool animated )
		{
			RemoveFooter ();

			CardThumbnailSpecialInfo.StopSyncEngine ();

			base.Disappear ( animated );
		}

		public override void Destroy ()
		{
			RemoveFooter ();

			CardThumbnailSpecialInfo.StopSyncEngine ();

			base.Destroy ();
		}

		public MutableCardDeckListModel GetDeckList ()
		{
			return mDeckList;
		}

		protected override void StartAppearTask ()
		{
			if ( mCompletedAppearTask )
			{
				CompleteAppearTask ();

				return;
			}

			// This lock is released by AddDeckView once the base build adds the deck view.
			MainScene.Instance.Lock ();

			mAppearTask = Routine.Serial (
				LoadSwfBundles (
					LinkageSWF.CARD_BOX,
					LinkageSWF.PANEL_SORT_FILTER
				),
				Routine.Func ( () =>
				{
					CompleteAppearTask ();
				} )
			);

			UnityUtils.StartCoroutine ( mAppearTask );
		}

		protected override void OnDeckListViewAdded ()
		{
			if ( !UserPrefs.ExistEventDeckRuleAlert ( mBattleArea.Id ) )
			{
				ShowRuleAlert ();

				UserPrefs.SaveEventDeckRuleAlert ( mBattleArea.Id );
			}
		}

		private void CompleteAppearTask ()
		{
			// The base build runs first, so the footer is added on top of the deck view.
			base.StartAppearTask ();

			AddFooter ();

			this.mCompletedAppearTask = true;
		}

		private void AddFooter ()
		{
			RemoveFooter ();

			mFooter_mc = new EditDeckViewFooter ( () =>
			{
				this.Complete ();
			}, () =>
			{
				ShowRuleAlert ();
			} );

			mView_mc.addChild ( mFooter_mc );
		}

		private void RemoveFooter ()
		{
			if ( mFooter_mc != null )
			{
				mFooter_mc.Destroy ();

				mView_mc.removeChild ( mFooter_mc );
				mFooter_mc = null;
			}
		}

		private void ShowRuleAlert ()
		{
			AlertsFactory.CreateEventDeckRule ( CameraHelper.AlertLayer, mDeckList.TypeInfo.RegulationText, null );
		}

		private void Complete ()
		{
			// The callback is cleared after its first call, so repeated presses of complete do
			// nothing.
			if ( mCompleteCallback != null )
			{
				mCompleteCallback ( mDeckList );
				mCompleteCallback = null;
			}
		}
	}
}
