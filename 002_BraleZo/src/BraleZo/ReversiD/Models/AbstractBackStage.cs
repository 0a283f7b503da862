/*
 * A card hand whose slots can be emptied and refilled in place, with one card at a time able to be
 * forced as the only selectable one. Remove and Submit record the index they emptied in EmptySlot,
 * and Add inserts at that index, so a replacement card takes the departed card's position.
 * ForceSelectCard fills LockedCards, which Entries and IsLocked then read. Equality and hashing
 * depend only on the ordered entries and EmptySlot.
 */
namespace BraleZo.ReversiD.Models{

	using SimpleJSON;
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;
	using UnityEngine;

	public abstract class AbstractBackStage : IBackStage {
		
		public abstract IBackStage Clone();

		public abstract void FixReference(IEnumerable<ICard> allCards);

		protected AbstractBackStage(){
			// Leaves AllEntries non-null and EmptySlot at -1, so Add appends until the first
			// removal.
			RemoveAll();
		}

		/// <summary>
		/// Only sets the starting list capacity in RemoveAll; Add does not enforce it.
		/// </summary>
		public static readonly int ENTRY_SIZE = 4;
		public List< ICard > AllEntries { get; protected set;}
		public int EmptySlot { get; protected set;}
		public ICard LastSubmit {get; protected set;}
		public ICard LastAdded {get; protected set;}
		public int SelectedIndex {get; set;}
		public List< ICard > LockedCards {get; protected set;}

		[JsonIgnore]
		public bool IsLocked{
			get{
				return LockedCards != null && LockedCards.Count > 0;
			}
		}
		[JsonIgnore]
		public List< ICard > Entries{
			get{
				// After ForceSelectCard(B) on [A,B,C], LockedCards is [A,C] and this returns [B].
				return ( LockedCards == null ) ?
						new List<ICard>( AllEntries )
						: AllEntries.Except( LockedCards ).ToList();
			}
		}
		[JsonIgnore]
		public bool IsModified{
			get{
				// Stays true after the next Add, because Add reads EmptySlot but never resets it;
				// only RemoveAll does.
				return EmptySlot > -1;
			}
		}
		[JsonIgnore]
		public bool IsEmptyEntries{
			get{
				return AllEntries != null ? AllEntries.Count == 0
									      : true;
			}
		}
		[JsonIgnore]
		public bool HasAura {
			get {
				// Only each card's primary skill is checked.
				return AllEntries.Any( card => card.Skill_Primary.IsAura );
			}
		}
		public bool IsEntried( string cardUqId ) {
			return AllEntries.Any( card => card.UqId == cardUqId );
		}

		public override string ToString() {
			string s = "----------------------- backstage";
			if ( AllEntries != null ) {
				AllEntries.ForEach(card => {
					if ( card != null ) {
						s += string.Format("\n  {0}", ((ImmutableCardModel)card).ToDebugString());
					}
				});
			}
			return s;
		}

		public ICard Add(ICard card){
			// Example: Remove(C) on [A,B,C,D] sets EmptySlot to 2 and leaves [A,B,D]; Add(E) then
			// gives [A,B,E,D].
			int index = (EmptySlot == -1) ? AllEntries.Count : EmptySlot;
			AllEntries.Insert(index, card);
			LastAdded = card;
			return card;
		}

		public void Remove(string cardUqId) {
			ICard entry = GetCardByUqId( cardUqId );
			if ( entry == null ) {
				throw new System.Exception( string.Format( "the card <<{0}>> can't remove from backstage.", cardUqId ) );
			}
			Remove( entry );
		}

		public void Remove(ICard card){
			if ( card == null ) {
				throw new System.Exception ("card's null.");
			}
			// Before throwing, every entry is logged as a warning.
			if ( AllEntries.Contains( card ) == false ) {
				foreach( var c in AllEntries ){
					Debug.LogWarning( ((ImmutableCardModel)c).ToDebugString() );
				}
				throw new System.Exception ("failed RemoveEntryPiece:" + ((ImmutableCardModel)card).ToDebugString());
			}
			// Taken before the removal; IndexOf finds the first occurrence, the same one
			// List.Remove deletes.
			EmptySlot = AllEntries.IndexOf(card);
			AllEntries.Remove(card);
		}

		public void RemoveAll(){
			AllEntries = new List < ICard > ( ENTRY_SIZE );
			EmptySlot = -1 ;
		}

		public void Submit(ICard card){
			Remove(card);
			LastSubmit = card;
		}

		public ICard ForceSubmit( int index ) {
			SelectedIndex = index;
			// An index outside the list throws ArgumentOutOfRangeException from the list indexer.
			LastSubmit = AllEntries[ index ];
			Remove( LastSubmit );
			return LastSubmit;
		}

		public ICard GetCardByUqId( string cardUqId ) {
			return AllEntries.FirstOrDefault( card => card.UqId == cardUqId );
		}
		/// <summary>
		/// 強制的に渡されたカード以外を選択不可にする
		/// 渡されたカードが null の場合は、すべて選択可能になる
		/// </summary>
		/// <param name="card">Card.</param>
		public void ForceSelectCard( ICard card ) {
			if ( card == null ) {
				LockedCards = null;
				return;
			}
			if ( ! AllEntries.Contains( card ) ) {
				throw new System.Exception (
					string.Format( "failed ForceSelectCard: {0}", card )
				);
			}
			// Selecting the only entry leaves LockedCards empty, so IsLocked stays false.
			LockedCards = AllEntries.Where(c => c != card ).ToList();
		}

		public JSONArray ToJSON_simple() {
			JSONArray entry = new JSONArray();

			AllEntries.Where(card => card != null).ToList().ForEach(card => {
				entry.Add(null, card.ToJSON_simple());
			});
			return entry;
		}

		public override bool Equals(object obj){
			if(obj == null){
				return false;
			}
			AbstractBackStage backStage = obj as AbstractBackStage;
			if(backStage == null){
				return false;
			}
			return (backStage != null
				&& backStage.AllEntries.SequenceEqual(this.AllEntries)
				&& backStage.EmptySlot == this.EmptySlot);
		}

		public bool Equals_ForTest(object obj){
			
			if(obj == null){
				return false;
			}
			AbstractBackStage backStage = obj as AbstractBackStage;
			if(backStage == null){
				return false;
			}
			
			// Advances once for each card that All checks, pairing the cards position by position.
			int i = 0;

			return (backStage != null
				&& backStage.AllEntries.Count == this.AllEntries.Count
				&& backStage.AllEntries.All( card => card.Equals_ForTest( this.AllEntries[ i++ ] ) )
				&& backStage.EmptySlot == this.EmptySlot);
		}
		public override int GetHashCode(){
			if( AllEntries == null ){
				return 0;
			}
			int num = 0;
			foreach ( ICard card in AllEntries ) {
				// XOR ignores order, and a card present twice cancels itself out.
				num = num ^ card.GetHashCode ();
			}
			return num;
		}
	}
}
