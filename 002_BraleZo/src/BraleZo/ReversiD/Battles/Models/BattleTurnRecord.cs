/*
 * Records one battle turn for JSON, starting from a status snapshot taken at construction. Callers
 * store the draw time, drawn card and unlocked card with the setters, then call
 * SetPrePutSituation. That call builds the Draw record with locked, confused and curse indices
 * from the deck record and caches the curse damage. Skill records gathered during play go into the
 * Set or the clock bomb list. The turn ends either with SetPostPutSituation, or with
 * SetPrePassSituation followed by SetPostPassSituation, and both paths build the Result from the
 * cached curse damage.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Skills;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models {
	public class BattleTurnRecord {
		/// <summary>
		/// These are private, so they are not serialized; they are held only until
		/// SetPrePutSituation reads them.
		/// </summary>
		private ICard drawnCard;
		private ICard nonLockedCard;
		/// <summary>
		/// SetCurse fills this value and it is passed into the Result, so SetCurse must run before
		/// a Result is built.
		/// </summary>
		private int storedCurseDamage;
		[JsonProperty("tNo")]
		public int Turn;
		[JsonProperty("sta")]
		public BattleStatusRecord Status;
		[JsonProperty("dr")]
		public BattleBackStageCardRecord Draw;
		[JsonProperty("au")]
		public List<BattleSkillRecord> Aura = new List<BattleSkillRecord>();
		[JsonProperty("con")]
		public List<BattleSkillRecord> Continuous = new List<BattleSkillRecord>();
		[JsonProperty("set")]
		public BattleSetRecord Set;
		[JsonProperty("clo")]
		public List<BattleSkillRecord> ClockBomb = new List<BattleSkillRecord>();
		[JsonProperty("re")]
		public BattleResultRecord Result;
		/// <summary>
		/// -1 means no draw time was given, and SetTime is then skipped.
		/// </summary>
		private int drawTime = -1;

		/// <summary>
		/// The status snapshot reflects the game as it is when this record is constructed.
		/// </summary>
		public BattleTurnRecord( GameMaster gameMaster, BattleDeckRecord deck ) {
			this.Turn = gameMaster.TurnCount;
			this.Status = new BattleStatusRecord( gameMaster, deck );
			this.Set = new BattleSetRecord();
		}

		public void SetDrawTime(int time)
		{
			this.drawTime = time;
		}

		public void SetDrawnCard( ICard card ) {
			this.drawnCard = card;
		}

		public void SetNonLockedCard( ICard card ) {
			this.nonLockedCard = card;
		}

		public void SetPrePutSituation( GameMaster gameMaster, ModelVisitor modelVisitor, BattleDeckRecord deck )
		{
			bool isPlayersTurn = ( gameMaster.CurrentRegion == gameMaster.PlayersRegion );
			if ( this.drawnCard != null )
			{
				this.Draw = new BattleBackStageCardRecord( this.drawnCard, deck, isPlayersTurn );
				if ( this.drawTime != -1 )
				{
					this.Draw.SetTime( this.drawTime );
				}
			}

			if (nonLockedCard != null)
			{
				var isHost = PvP.Instance.IsHost;
				// This is true when the acting side is the host. For a guest client (isHost false)
				// on its own turn it gives false, so the Guest back stage is used.
				var processPlayer = !isPlayersTurn ? !isHost : isHost;
				string[] lockedCards = deck.GetLockedCardIndices(this.nonLockedCard, this.drawnCard, this.Status, processPlayer);
				// Draw may still be null when no card was drawn. The locked, confused and curse
				// data each create it when needed.
				if ( this.Draw == null )
				{
					this.Draw = new BattleBackStageCardRecord();
				}
				this.Draw.Lock = lockedCards;
			}

			List<string> confusedCards = modelVisitor.ConfusionRegistry.GetAllConfusedCards();
			if (confusedCards.Count > 0)
			{
				var ccards = deck.GetConfusedCardIndices(confusedCards);
				if (this.Draw == null)
				{
					this.Draw = new BattleBackStageCardRecord();
				}
				this.Draw.Confused = ccards;
			}

			// This runs last so that the drawn card's UqId is already on Draw.
			this.SetCurse( gameMaster, modelVisitor, deck );
		}

		private void SetCurse( GameMaster gameMaster, ModelVisitor modelVisitor, BattleDeckRecord deck )
		{
			// With no curse, the damage is reset to 0 and Draw is left untouched.
			if ( !modelVisitor.Curse.HasCursed() )
			{
				storedCurseDamage = 0;
				return;
			}
			var backStageUqIds = new List<string>();

			var drawnUqId = Draw?.UqId;
			if ( drawnUqId != null ) {
				backStageUqIds.Add( drawnUqId );
			}

			var players = gameMaster.CurrentRegion == gameMaster.PlayersRegion;
			var isHost = PvP.Instance.IsHost;
			var processPlayers = !players ? !isHost : isHost;
			// The side is chosen with the same host test as in SetPrePutSituation.
			var stageBackCards = processPlayers ? this.Status.Host.BackStage : this.Status.Guest.BackStage;
			stageBackCards.ForEach( ( backStageCardRecord ) => {
				if ( backStageCardRecord != null ) {
					var uqId = backStageCardRecord.UqId;
					if ( uqId != null ) {
						backStageUqIds.Add( uqId );
					}
				} 
			} );

			// Once any curse exists, Draw is always created, even if no listed card turns out to
			// be cursed.
			if ( Draw == null )
			{
				Draw = new BattleBackStageCardRecord();
			}
			
			var curseRecords = new List<BattleCurseRecord>();
			foreach ( var uqId in backStageUqIds ) {
				var curseUqIds = modelVisitor.Curse.GetCurseOwnerUqIds( uqId );
				if ( curseUqIds.Count > 0 ) {
					var cardIndex = deck.GetCardIndex(uqId);
					foreach ( var curseUqId in curseUqIds ) 
					{
						var ownerIndex = deck.GetCardIndex( curseUqId );
						var isHost2 = deck.IsCardHost(curseUqId);
						// One record is added per owner per cursed card, and the owner's host flag
						// is looked up separately from the cursed card's.
						curseRecords.Add( new BattleCurseRecord( cardIndex, ownerIndex, isHost2 ) );
					}
				}
			}
			Draw.SetCurse( curseRecords );
			storedCurseDamage = modelVisitor.Curse.GetTotalCurseDmg();
		}

		public void AddSkillRecord( BattleSkillRecord skillRecord ) {
			// Only clock bombs with an effect go to the ClockBomb list; empty ones go to the Set
			// like ordinary skills.
			if ( skillRecord.IsClockBomb && !skillRecord.IsEffectEmpty ) {
				ClockBomb.Add( skillRecord );
			} else { 
				Set.AddSkillRecord( skillRecord );
			}
		}

		/// <summary>
		/// Unlike AddSkillRecord, this adds the record without checking for an empty effect.
		/// </summary>
		public void AddSkillRecordToClockBomb( BattleSkillRecord skillRecord ) {
			ClockBomb.Add( skillRecord );
		}

		public void AddOpponentContinuousOrAuraSkillRecord( ISkill skill, BattleSkillRecord skillRecord ) {
			Set.AddOpponentContinuousOrAuraSkillRecord( skill, skillRecord );
		}

		public void SetQuestionCellResult( ILocation location, Reason reason ) {
			this.Set.SetQuestionCellResult( location, reason );
		}

		public bool ProcessSkillCandidate( BattleSkillRecord skillRecord ) {
			return this.Set.ProcessSkillCandidate( skillRecord );
		}

		public void SetPostPutSituation( GameMaster gameMaster, ModelVisitor modelVisitor, int col, int row, BattleDeckRecord deckRecord, int putTime ) {
			this.Set.SetPostPutSituation( gameMaster, modelVisitor, col, row, deckRecord, putTime );
			// storedCurseDamage comes from the SetCurse run by SetPrePutSituation; without that
			// call it stays at its default of 0.
			this.Result = new BattleResultRecord( gameMaster, modelVisitor, this.Set, this , this.storedCurseDamage);
		}

		public void SetPrePassSituation() {
			this.Set.Passed = true;
		}

		/// <summary>
		/// Recomputes curse data and damage before building the Result, which gets no Set on a
		/// pass.
		/// </summary>
		public void SetPostPassSituation( GameMaster gameMaster, ModelVisitor modelVisitor, BattleDeckRecord deckRecord ) {
			this.SetCurse(gameMaster, modelVisitor, deckRecord);
			this.Result = new BattleResultRecord( gameMaster, modelVisitor, null, this , this.storedCurseDamage);
		}

		/// <summary>
		/// Forwards to Draw only when it exists, and always to Status.
		/// </summary>
		public void SetCardSkillLocationInfo( GameMaster gameMaster, ICard card, bool isPlayerTurn, bool isHostTurn, ILocation location, List<ILocation> comboLocations, BattleDeckRecord deckRecord ) {
			if ( this.Draw != null ) {
				this.Draw.SetCardSkillLocationInfo( gameMaster, card, isPlayerTurn, location, comboLocations, deckRecord );
			}
			this.Status.SetCardSkillLocationInfo( gameMaster, card, isPlayerTurn, isHostTurn, location, comboLocations, deckRecord );
		}

		/// <summary>
		/// Aggregate without a seed throws on an empty sequence, so the Count check returns 0
		/// instead.
		/// </summary>
		public int GetContinuousHealSum() {
			if ( Continuous.Count > 0 ) {
				return Continuous.Select( ( skillRecord ) => skillRecord.SkillHeal ).Aggregate( ( a, b ) => a + b );
			}
			return 0;
		}

		public int GetAuraPoisonDamageSum() {
			if ( Aura.Count > 0 ) {
				return Aura.Select( ( skillRecord ) => skillRecord.SkillPoison ).Aggregate( ( a, b ) => a + b );
			}
			return 0;
		}

		public int GetContinuousPoisonDamageSum() {
			if ( Continuous.Count > 0 ) {
				return Continuous.Select( ( skillRecord ) => skillRecord.SkillPoison ).Aggregate( ( a, b ) => a + b );
			}
			return 0;
		}

		public bool DoesAlreadyHasSameContinousSkill( ISkill skill ) {
			foreach ( var skillRecord in Continuous ) {
				if ( skillRecord.IsSameSkill( skill ) ) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Clock bombs are searched before the Set, and the first match ends the search.
		/// </summary>
		public bool FindAndSetSummonedSkillRecord( string uqId, BattleSkillRecord skillRecord ) {
			foreach ( var record in this.ClockBomb )
			{
				if ( record.FindAndSetSummonedSkillRecord( uqId, skillRecord ) )
				{
					return true;
				}
			}
			if ( this.Set != null ) {
				if ( this.Set.FindAndSetSummonedSkillRecord( uqId, skillRecord ) )
				{
					return true;
				}
			}
			return false;
		}

		public bool ShouldSerializeDraw() {
			return ( Draw != null );
		}

		public bool ShouldSerializeAura() {
			return Aura.Count > 0;
		}

		public bool ShouldSerializeContinuous() {
			return Continuous.Count > 0;
		}

		/// <summary>
		/// A passed turn writes no "set" key even though the Set object exists.
		/// </summary>
		public bool ShouldSerializeSet() {
			return ( Set != null ) && ( !Set.Passed );
		}

		public bool ShouldSerializeClockBomb() {
			return ClockBomb.Count > 0 ;
		}

		public bool ShouldSerializeResult() {
			return ( Result != null );
		}
		
		/// <summary>
		/// Serializes with the same ShouldSerialize rules as the real output.
		/// </summary>
		public void DebugDump () {
			var jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject( this );
			UnityEngine.Debug.Log( jsonStr );
		}
	}
}
