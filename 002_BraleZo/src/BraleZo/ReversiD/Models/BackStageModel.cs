/*
 * Concrete back stage that adds a JSON constructor, list serialization, a deep Clone and
 * FixReference. FixReference swaps each stored card for the instance with the same UqId in a
 * supplied collection, so entries, LastAdded, LastSubmit and LockedCards point at those objects.
 */
namespace BraleZo.ReversiD.Models{
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;
	using SimpleJSON;
	using UnityEngine;

	public class BackStageModel : AbstractBackStage {
	
		public BackStageModel(){}

		[JsonConstructor]
		public	BackStageModel( 
			List< ICard > allEntries,
			int emptySlot,
			int selectedIndex,
			ICard lastSubmit,
			ICard lastAdded,
			List< ICard > lockedCards
		) {
			// Replaces the empty list the base constructor created.
			AllEntries = allEntries;
			EmptySlot = emptySlot;
			SelectedIndex = selectedIndex;
			LastSubmit = lastSubmit;
			LastAdded = lastAdded;
			LockedCards = lockedCards;
		}

		/// <summary>
		/// Hides the base method: a call through an AbstractBackStage reference reaches the
		/// JSONArray version instead. Null entries are skipped after a warning.
		/// </summary>
		public List<JSONClass> ToJSON_simple(){
			if ( AllEntries.Any( card => card == null ) ) {
				Debug.LogWarning ("WHY null ????????");
			}
			return AllEntries.Where( card => card != null ).Select( card => card.ToJSON_simple() ).ToList();
		}


		public void DumpEntries(string mes = ""){
			mes += "\n";
			AllEntries.ForEach( card => mes += string.Format("\t{0}({1})\n",card, card.UqId) );
			Debug.Log( mes );
		}

		public override IBackStage Clone() {
			BackStageModel backStage = new BackStageModel ();

			backStage.AllEntries = AllEntries.Select( card => card == null ? null : card.Clone()
			                                                ).ToList();
			
			backStage.EmptySlot = EmptySlot;
			backStage.SelectedIndex = SelectedIndex;
			if ( LastSubmit != null ) {
				// Cloned separately because a submitted card is normally no longer in AllEntries.
				backStage.LastSubmit = LastSubmit.Clone ();
			}
			if ( LastAdded != null ) {
				// Resolved by UqId inside the cloned list so it points at the clone's own card;
				// null when no entry matches.
				backStage.LastAdded = backStage.AllEntries.FirstOrDefault(
					card => card != null && card.UqId == LastAdded.UqId
				);
			}
			if ( LockedCards != null ) {
				// A new list that holds the same card objects as the source.
				backStage.LockedCards = new List< ICard > ( LockedCards );
			}
			return backStage;
		}

		public override void FixReference (IEnumerable<ICard> allCards) {
			if ( AllEntries != null ) {
				AllEntries = AllEntries.Select( card => {
					// A card with no UqId match in allCards is kept as is.
					return allCards.FirstOrDefault( c => c.UqId == card.UqId ) ?? card;
				}
				).Cast < ICard >( ).ToList();
			}
			allCards.ToList( ).ForEach( c => {
				// If several cards in allCards share that UqId, the last one wins.
				if ( LastAdded != null && c.UqId == LastAdded.UqId ) {
					LastAdded = c;
				}
				if ( LastSubmit != null && c.UqId == LastSubmit.UqId ) {
					LastSubmit = c;
				}
			});
			if ( LockedCards != null ) {
				LockedCards = LockedCards.Select( card => {
					return allCards.FirstOrDefault( c => c.UqId == card.UqId ) ?? card;
				}
				).Cast < ICard >( ).ToList( );
			}
		}

	}
}
