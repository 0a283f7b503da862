/*
 * A deck of cards with a leader and summed HP and ATK. Each constructor stores the cards, chooses
 * the leader through SetLeaderByUID and recomputes the totals; the three factories build the cards
 * from different JSON shapes and pass them to the first constructor. For ENEMY_DECK_ID the leader
 * is always the first card. Equality covers id, leader, totals, region, tribe and the ordered
 * cards, while the hash uses only id and leader id.
 */
namespace BraleZo.ReversiD.Models{
	using BraleZo.ReversiD.Common;
	using BraleZo.ReversiD.Utils;
	using SimpleJSON;
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;
	using System;
	using UnityEngine;

	public class ImmutableDeckModel {

		/// <summary>
		/// Used only as the starting list capacity, not as a limit.
		/// </summary>
		public static readonly int CAPACITY = 16;
		public static readonly int ENEMY_DECK_ID = 9999;

		public ImmutableDeckModel(int id, string leaderUID, List<ICard> cards){
			Id = id;
			LeaderUId = leaderUID;
			Cards = cards;
			SetLeaderByUID( leaderUID );
			
			CalcTotalHP ();
			CalcTotalATK ();
			int i = 0;
			// Numbers the cards 0, 1, 2 in list order; the JSON constructor does not do this.
			Cards.ForEach( card => card.AtlasIndex = i++ );
		}
		[JsonConstructor]
		public ImmutableDeckModel(int id, string leaderUId, Region region, List<ICard> cards, ICard leader){
			Id = id;
			LeaderUId = leaderUId;
			Region = region;
			Cards = cards;
			Leader = leader;
			// Runs after Leader has been set from JSON, so that object's IsLeader is cleared first
			// and the leader is then picked again from Cards.
			SetLeaderByUID( leaderUId );

			CalcTotalHP ();
			CalcTotalATK ();
		}

		public static ImmutableDeckModel InitializeWithJSON(JSONArray cardsNode){
			List< ICard > cards = new List<ICard>(CAPACITY);
			foreach(JSONNode cardNode in cardsNode){
				// Writes a fresh GUID into the input node, so every card gets a new UqId and the
				// first card's becomes the leader id. An empty array throws at cards[0].
				cardNode["card_uqid"] = System.Guid.NewGuid().ToString();
				cards.Add(ImmutableCardModel.InitializeWithJSON(cardNode));
			}
			return new ImmutableDeckModel(ENEMY_DECK_ID, cards[0].UqId, cards);
		}

		public static ImmutableDeckModel InitializeWithJSON( JSONNode json, List<ICard> compositeCards ) {

			string leaderUId =  json [ "leader_card_uqid" ].Value;
			int deckNo =  json [ "deck_no" ].AsInt;
			JSONArray cardsUqIdArry = json["card_uqid"] as JSONArray;
			List< ICard > cards = new List< ICard > ( CAPACITY );
			cardsUqIdArry.Childs.ToList().ForEach (
				node => {
					// Ids with no match in compositeCards are dropped silently; matches are copied
					// into new card objects in JSON order.
					ICard card = compositeCards.FirstOrDefault(c => node.Value == c.UqId);
					if (card != null) {
						cards.Add (new ImmutableCardModel((ImmutableCardModel)card));
					}
				}
			);
			return new ImmutableDeckModel(deckNo, leaderUId, cards);
		}

		public static ImmutableDeckModel InitializeWithJSON( JSONNode json) {

			string leaderUId =  json [ "leader_card_uqid" ].Value;
			int deckNo =  json [ "deck_no" ].AsInt;
			JSONArray cardJsons = json [ "cards" ].AsArray;

			List< ICard > cards = cardJsons.Childs.Select(
				j => ImmutableCardModel.InitializeWithJSON (j)
			).Cast<ICard>().ToList();

			return new ImmutableDeckModel(deckNo, leaderUId, cards);
		}
			
		private void CalcTotalHP(){
			this.TotalHP = 0;
			foreach (ICard card in this.Cards) {
				this.TotalHP += card.HP;
			}
		}

		private void CalcTotalATK(){
			this.TotalATK = 0;
			foreach ( ICard card in this.Cards) {
				this.TotalATK += card.ATK;
			}
		}

		public int Id{
			private set;
			get;
		}
		public string LeaderUId{
			private set;
			get;
		}
		public int TotalHP{
			private set;
			get;
		}
		public int TotalATK{
			private set;
			get;
		}
		public Region Region{
			get;
			protected set;
		}
		
		public List< ICard > Cards{
			get;
			set;
		}
		
		/// <summary>
		/// 更新後のデッキのためにリーダーも含めて返すプロパティ
		/// </summary>
		/// <value>The cards.</value>
		public virtual List< ICard > AllCards{
			// Returns the same list as Cards; assigning to it has no effect.
			get { return Cards; }
			private set{}
		}
		
		public ICard Leader{
			get;
			private set;
		}
		[JsonIgnore]
		public bool HasLeader{
			get{
				return ! ( Leader == null );
			}
		}
		[JsonIgnore]
		public Tribe Tribe{
			get{
				if ( ! HasLeader ) {
					return Tribe.UNKNOWN;
				}
				return Leader.Tribe;
			}
		}

		public override string ToString() {
			string s = string.Empty;

			int num = 0;
			foreach( var card in Cards ){
				s += "\n  " + ( ++num ) + "\t" + card;
			}
			return s;
		}

		public ICard this[ int index ] {
			get {
				return this.Cards[ index ];
			}
		}

		private void SetLeaderByUID(string uid){
			// An empty id leaves Leader and LeaderUId unchanged.
			if (uid.Length == 0) {
				return;
			}
			if (Leader != null) {
				Leader.IsLeader = false;
			}
			
			if (Id == ENEMY_DECK_ID) {
				Leader = this.Cards [ 0 ];
			} else {
				List < ICard > card_list = Cards.Where( card => card.UqId == uid ).ToList( );
				// Zero or duplicate matches log a warning and return, leaving any earlier Leader
				// in place with IsLeader now false.
				if ( card_list.Count != 1 ) {
					Debug.LogWarning( string.Format( "failed set leader card in deck[{0}] since {1} card with the uid[{2}].", Id, card_list.Count, uid ));
					return;
				}
				Leader = card_list[ 0 ];
			}
			LeaderUId = uid;
			Leader.IsLeader = true;
		}
		public ImmutableDeckModel GetMutableCopy(){
			// The list is new but holds the same card objects.
			return new MutableDeckModel( Id, LeaderUId, new List< ICard >( Cards ) );
		}

		[JsonIgnore]
		public IEnumerable< string > CardIDs {
			get{
				return this.Cards.Select( card => card.Id );
			}
		}

		public override int GetHashCode(){
			int hash = 17;
			// Example with Id 1: hash becomes 17 × 24 = 408 before the leader id term is applied.
			hash *= 23 + this.Id.GetHashCode ();
			hash *= 23 + this.LeaderUId.GetHashCode ();
			return hash;
		}

		public override bool Equals(object obj){
			if(obj == null){
				return false;
			}
			ImmutableDeckModel deck = obj as ImmutableDeckModel;
			if(deck == null){
				return false;
			}
			return ( deck.Id == Id
				&& deck.LeaderUId == this.LeaderUId
				&& deck.TotalHP == this.TotalHP
				&& deck.TotalATK == this.TotalATK
				&& deck.Region == this.Region
				&& deck.Tribe == this.Tribe
				&& deck.Cards.SequenceEqual( this.Cards ) ) ?
				( deck.HasLeader ? deck.Leader.Equals( this.Leader ) : deck.HasLeader == HasLeader )
				: false;
		}
	}
}
