/*
 * Holds the whole state of one battle: both decks, the board, the turn count, who moves first, the
 * turn state machine and the registries that skills read and write. After construction, Initialize
 * must run before any turn method, because it assigns the decks and builds the state machine and
 * per-battle models. Each turn is a Draw that runs the state machine from START to 2K, then either
 * PutPiece, which runs it from 3A, or Pass, which runs 2A–2K and 5B–END. Each of these builds a
 * ModelVisitor over this state, copies the HP it computed back into the decks and, for PutPiece
 * and Pass, increments TurnCount. The side to move comes from TurnCount parity and
 * HasPlayerInitiative, and Clone copies the state and rewires card references into the copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Bridge;

namespace BraleZo.ReversiD.Battles.Models
{
	using Common;
	using Skills;
	using Models;
	using Bridge;

	public class GameMaster : ITurnCountKeeper, ITurnRegionKeeper
	{

		/// <summary>
		/// Builds a GameMaster for a new battle, with fresh defaults for any null argument. Decks,
		/// TStateMachine, DrawnTurn, ProtectionCounter and the other per-battle models stay null
		/// until Initialize runs. BattleRecords exists only in PvP mode, which is why every use of
		/// it elsewhere checks for null.
		/// </summary>
		public GameMaster (Battle battle, BattleInitialInfo battleEnv, RewardRegistry rewardRegistry, PieceAtlasDifference prevPieceAtlasCache)
		{
			this.Battle =			battle ?? new Battle ();
			BattleEnv =				battleEnv ?? new BattleInitialInfo ();
			RewardRegistry =		rewardRegistry ?? new RewardRegistry ();
			PieceAtlasDifference =	prevPieceAtlasCache ?? new PieceAtlasDifference ();
			Board = new GameBoardModel ();
			// Initialize replaces this with a BattleKPI built from the player's deck.
			this.BattleKPI = new BattleKPI (null);
			PenetrateRegistory = new PenetrateRegistory ();
			this.ConfusionRegistry = new ConfusionRegistry ();
			this.ChargedValueRegistry = new ChargedValueRegistry();
			if (ApplicationSettings.IsGameModePvP) {
				this.BattleRecords = new BattleRecords ();
			}

		}
		/// <summary>
		/// Json.NET restore path that takes every serialized part as given. BattleKPI falls back to
		/// a new one when null. BattleRecords is always null afterwards, so recording does not
		/// resume on a restored game. Uid is not serialized, so a restored game takes the next
		/// value of sid.
		/// </summary>
		[JsonConstructor]
		public GameMaster (
			BattleInitialInfo		battleEnv,
			Battle					battle,
			MutableDeckModel		playersDeck,
			MutableDeckModel		opponentsDeck,
			int 					turnCount,
			GameBoardModel			board,
			bool 					hasPlayerInitiative,
			TurnStateMachine		tStateMachine,
			List<int>				drawnTurn,
			ReversalCountModel		reversalCountModel,
			RewardRegistry			rewardRegistry,
			BattleKPI				battleKPI,
			TrapComboStatusManager	trapComboStatusManager,
			PenetrateRegistory		penetrateRegistory,
			ConfusionRegistry		confusionRegistry,
			ChargedValueRegistry	chargedValueRegistry,
			ProtectionCounterModel	protectionCounter,
			PieceAtlasDifference	pieceAtlasDifference)
		{
			BattleEnv = battleEnv;
			this.Battle = battle;
			PlayersDeck = playersDeck;
			OpponentsDeck = opponentsDeck;
			TurnCount = turnCount;
			Board = board;
			HasPlayerInitiative = hasPlayerInitiative;
			Uid = sid ++;
			TStateMachine = tStateMachine;
			DrawnTurn = drawnTurn;
			this.ReversalCountModel = reversalCountModel;
			RewardRegistry = rewardRegistry;
			this.BattleKPI = battleKPI ?? new BattleKPI (null);
			TrapComboStatusManager = trapComboStatusManager;
			this.BattleRecords = null;
			PenetrateRegistory = penetrateRegistory;
			this.ConfusionRegistry = confusionRegistry;
			this.ChargedValueRegistry = chargedValueRegistry;
			ProtectionCounter = protectionCounter;
			PieceAtlasDifference = pieceAtlasDifference;
		}

		[JsonProperty]
		public TrapComboStatusManager TrapComboStatusManager { get; private set; }
		public ProtectionCounterModel ProtectionCounter { get; private set; }
		public PieceAtlasDifference PieceAtlasDifference { get; private set; }

		/// <summary>
		/// Also serves as the hash code. The first constructor leaves it at 0; only Initialize and
		/// the JSON constructor draw a value from sid.
		/// </summary>
		[JsonIgnore]//static increment value. not binary param
		public int Uid { get; private set; }
		public Battle Battle { get; private set; }
		public BattleInitialInfo BattleEnv { get; private set; }
		public TurnStateMachine TStateMachine { get; private set; }
		public List<int> DrawnTurn { get; private set; }
		public ReversalCountModel ReversalCountModel { get; private set; }
		public RewardRegistry RewardRegistry { get; private set; }
		public BattleKPI BattleKPI { get; private set; }
		[JsonIgnore]
		public BattleRecords BattleRecords { get; private set; }

		public PenetrateRegistory PenetrateRegistory { get; private set; }
		public ConfusionRegistry ConfusionRegistry { get; private set; }
		public ChargedValueRegistry ChargedValueRegistry { get; private set; }


		/// <summary>
		/// Counter held by the type rather than by any one instance. Each Initialize call or JSON
		/// construction takes its current value and increments it, giving 0, 1, 2… in call order.
		/// </summary>
		static private int sid = 0;
		/// <summary>
		/// Starts a battle on an already constructed GameMaster. The decks are assigned before
		/// DecideAttackFirst runs because SetPlayerRegion writes regions into them. Every
		/// per-battle model is then replaced, so calling this again discards any earlier turn
		/// state.
		/// </summary>
		public void Initialize (MutableDeckModel deck_player, MutableDeckModel deck_opponent)
		{
			Uid = sid ++;

			PlayersDeck = deck_player;
			OpponentsDeck = deck_opponent;
			
			TurnCount = 1;
			// The board layout comes from the environment entry for this Battle's BattleID, and
			// BattleEnv.Waves is the number of such IDs.
			Board.Initialize (BattleEnv.GetEnv(Battle.BattleID).BoardId);
			
			// In PvP, initiative is not decided here; the DecideAttackFirst(bool) overload must be
			// called to set it and assign regions.
			if(ApplicationSettings.IsGameModePvP == false)	DecideAttackFirst();

			TStateMachine = new TurnStateMachine();
			DrawnTurn = new List<int>();
			TrapComboStatusManager = new TrapComboStatusManager();

			ReversalCountModel = new ReversalCountModel();
			
			ProtectionCounter = new ProtectionCounterModel();

			BattleKPI = new BattleKPI(deck_player); //新しいバトルごとに生成

			// Marks as helper each card in the player's back stage whose UqId matches the helper
			// card. The braces belong to the inner if, so nothing is marked when there is no
			// helper.
			var helper = this.BattleEnv.HelperCard;
			PlayersDeck.BackStage.Entries.ForEach(
				card => 
				{
					if(helper != null)
						if(helper.UqId == card.UqId)
					{
						card.IsHelper = true;
						Debug.Log("[Battle] " + string.Format("{0}を助っ人に登録", card));
					} 
				}
			);
		}
		/// <summary>
		/// Produces a debug dump. It calls BattleEnv.GetEnv with the current BattleID, so Battle
		/// and BattleEnv must both be set.
		/// </summary>
		public override string ToString ()
		{
			return string.Format(
@"GameMaster[{0}]
----------------------

{1}
----------------------

{2}
----------------------

PLAYER

{3}
----------------------

ENEMY

{4}
----------------------

Board [{5}]

{6}
----------------------

KPI
{7}",
			Uid,
			this.BattleEnv,
			this.Battle,
			this.PlayersDeck,
			this.OpponentsDeck,
			this.BattleEnv.GetEnv(Battle.BattleID).BoardId,
			this.Board,
			this.BattleKPI
			);
		}

	
		/// <summary>
		/// Has an effect only in PvP, where the first constructor created BattleRecords.
		/// </summary>
		public void OnPreparePvPBattle () {
			if(this.BattleRecords != null) this.BattleRecords.Initialize (this);
		}

		public void SetBattleStartTime () {
			if(this.BattleRecords != null) this.BattleRecords.SetStartTime ();
		}




		/// <summary>
		/// Region
		/// </summary>
		[JsonIgnore]
		public Region PlayersRegion {
			// Falls back to the enum value 0 when the deck is absent, so before Initialize both
			// regions read as 0 and compare equal.
			get { return (PlayersDeck != null) ? PlayersDeck.Region : 0; }
		}
		[JsonIgnore]
		public Region OpponentsRegion {
			get { return (OpponentsDeck != null) ? OpponentsDeck.Region : 0; }
		}
		[JsonIgnore]
		public Region CurrentRegion {
			// Turns are numbered from 1. For example, with HasPlayerInitiative true, turn 3 (odd)
			// is the player's. With it false, turn 3 is the opponent's and turn 4 the player's.
			// Each PutPiece or Pass adds one to TurnCount, so control alternates.
			get {
				if (HasPlayerInitiative) return (this.TurnCount % 2 == 1) ? PlayersRegion : OpponentsRegion;
				else return (this.TurnCount % 2 == 0) ? PlayersRegion : OpponentsRegion;
			}
		}

		public MutableDeckModel PlayersDeck { get; private set; }
		public MutableDeckModel OpponentsDeck { get; private set; }

		/// <summary>
		/// Any region other than PlayersRegion, including 0, yields the opponent's deck.
		/// </summary>
		public MutableDeckModel GetDeckByRegion(Region region) {
			return (region == PlayersRegion) ? PlayersDeck : OpponentsDeck;
		}

		public Tribe GetDeckLeaderTribeByRegion(Region region) {
			return GetDeckByRegion(region).Tribe;
		}


		/// <summary>
		/// FirstMoveing
		/// </summary>
		public bool HasPlayerInitiative { get; private set; }//先攻かどうか

		/// <summary>
		/// Uses the environment of wave 1 and throws if its value is 0. In Quest mode the player
		/// moves first only when that environment is HEAVEN. In PvP the choice comes from a random
		/// value, with about even odds. In HowToBattle mode the player always moves first. In any
		/// other mode the existing value is kept.
		/// </summary>
		public bool DecideAttackFirst()
		{
			Env env = BattleEnv.GetMapTYpe(1); //1wave目の環境情報を獲得
			if ((int)env == 0)
			{
				throw new Exception("invalid value:" + env);
			}

			if (ApplicationSettings.IsGameModeQuest)
			{
				HasPlayerInitiative = env == Env.HEAVEN;
			}
			else if (ApplicationSettings.IsGameModePvP)
			{
				HasPlayerInitiative = UnityEngine.Random.value >= .5f;
			}
			else if (ApplicationSettings.IsGameModeHowToBattle) //チュートリアル、遊び方表示
			{
				HasPlayerInitiative = true;
			}
			
			Debug.Log("[Battle] " + string.Format("DecideAttackFirst HasPlayerInitiative:{0}", HasPlayerInitiative));

			SetPlayerRegion ();
			return HasPlayerInitiative;
		}

		/// <summary>
		/// Sets initiative to a value supplied by the caller instead of the mode rules, then
		/// assigns regions in the same way.
		/// </summary>
		public bool DecideAttackFirst(bool hasPlayerInitiative) {
			this.HasPlayerInitiative = hasPlayerInitiative;
			Debug.Log("[Battle] " + string.Format("@DecideAttackFirst HasPlayerInitiative:{0}", HasPlayerInitiative));
			SetPlayerRegion();
			return HasPlayerInitiative;
		}

		public void SetPlayerRegion () {
			// BLACK always goes to the side that moves first. This must run after
			// HasPlayerInitiative is set and after both decks are assigned, because PlayersRegion
			// and OpponentsRegion read their regions from the decks.
			PlayersDeck.SetRegion (!HasPlayerInitiative ? Region.WHITE : Region.BLACK);
			OpponentsDeck.SetRegion (!HasPlayerInitiative ? Region.BLACK : Region.WHITE);
		}

		/// <summary>
		/// Only reports whether the battle has a result; Battle.CheckEndOfGame decides what that
		/// result is.
		/// </summary>
		public bool CheckEndOfGame () {
			return Battle.CheckEndOfGame(Board, PlayersDeck, OpponentsDeck, HasPlayerInitiative).HasResult;
		}

		/// <summary>
		/// Passes TurnCount and the wave count along with the board and decks, so Battle can judge
		/// the result in context.
		/// </summary>
		public bool UpdateBattleResult () {
			return Battle.UpdateBattleResult(Board, PlayersDeck, OpponentsDeck, TurnCount, BattleEnv.Waves, HasPlayerInitiative);
		}

		public int TurnCount { get; set; }

		[JsonIgnore]
		public bool IsPlayersTurn { get { return CurrentRegion == PlayersRegion; } }
		/// <summary>
		/// Tests only which side a region belongs to and ignores whose turn it is.
		/// </summary>
		public bool IsTurnRegion (Region region, bool whetherPlayersRegion) {
			return whetherPlayersRegion ? region == PlayersRegion : region == OpponentsRegion;
		}


		/// <summary>
		/// Ends the current side's turn without placing a piece. The visitor has no card and no
		/// flip lines and is flagged as a pass traversal, and the state machine runs 2A–2K, then
		/// 5B–END, skipping the states between them. A presentation is built only in the DEFAULT
		/// context.
		/// </summary>
		public IEnumerator Pass (BattleContext context) {
			if(this.BattleRecords != null) this.BattleRecords.SetPrePassSituation (this);

			var current_deck = GetDeckByRegion(CurrentRegion);
			var opponent_deck = GetDeckByRegion(BattleUtils.InvertRegion(CurrentRegion));
			var modelVisitor = CreateModelVisitor(CurrentRegion, null, null, true, null);
			modelVisitor.IsPassTraverse = true;
			modelVisitor.SetIsSimulation (context == BattleContext.AI_SIMULATION);
			ModelVisitor.SetCurrentHP_AtTurnStart(current_deck, opponent_deck);
			PresentationVisitor visitorPresentation = (context == BattleContext.DEFAULT)
				? new PresentationVisitor (Battle.BattleID, null, IsPlayersTurn, false, BattleEnv)
				: (PresentationVisitor)null;
			// The start and end names are state IDs inside TStateMachine, so renaming a state
			// there changes what a pass runs.
			TStateMachine.Traverse(modelVisitor, visitorPresentation, "2A", "2K");
			TStateMachine.Traverse(modelVisitor, visitorPresentation, "5B", "END");
			// The traversal works on HP values held by the visitor; the decks change only here,
			// after both ranges have run.
			current_deck.CurrentHP = modelVisitor.Self_CurrentHP;
			opponent_deck.CurrentHP = modelVisitor.Opponent_CurrentHP;
			if(this.BattleRecords != null) this.BattleRecords.SetPostPassSituation (this, modelVisitor);
			// KPI is counted only for real play, so AI simulations do not inflate flip or damage
			// totals.
			if (context != BattleContext.AI_SIMULATION) {
				this.BattleKPI.AddFlipCount(modelVisitor);
				this.BattleKPI.AddSpecialDamage(TurnCount, modelVisitor); //特殊反映ダメージ値を加算
			}
			// Moves to the other side's turn; see CurrentRegion for the parity rule.
			TurnCount ++;
			// An empty routine is returned instead of null, so callers can always iterate the
			// result.
			return (visitorPresentation == null) ? Routine2.Empty() : visitorPresentation.Presentation;
		}


		[JsonIgnore]
		public bool IsAlreadyDrawnThisTurn { get { return DrawnTurn.Contains(TurnCount); } }
		/// <summary>
		/// Runs the start-of-turn part of the state machine (START–2K) and does not advance
		/// TurnCount. The decks are picked by CurrentRegion, while the region argument goes only
		/// into the visitor. HP uses the visitor's Drawing values, and the visitor's cell changes
		/// are applied to the board.
		/// </summary>
		public IEnumerator Draw(Region region, BattleContext context) {
			if(this.BattleRecords != null) this.BattleRecords.SetPreDrawSituation (this);
			DrawnTurn.Add(TurnCount);

			// Called on the type rather than on this instance, so the buff state it clears belongs
			// to no single GameMaster.
			BuffRegistry.Initialize(); //前回までの残りバフ状態を一掃、実行準備をする
			ProtectionCounter.DoLazyRemoving (false); //1ターン経過，持続①持ちの防壁を消す
            
			var flipLines = new FlipLineList ();
			var current_deck = GetDeckByRegion(CurrentRegion);
			var oppo_deck = GetDeckByRegion(BattleUtils.InvertRegion(CurrentRegion));
			// Clones the filled cells before anything changes, so the visitor can compare against
			// the board as it stood before this turn.
			var filledCells_beforePutPiece = Board.FilledCells.Select(c => (c as GameBoardCellModel).Clone()).Cast<ICell>().ToList();
			var modelVisitor = CreateModelVisitor(region, current_deck.BackStage.LastSubmit, flipLines, true, filledCells_beforePutPiece);
			ModelVisitor.SetCurrentHP_AtTurnStart(current_deck, oppo_deck);
			modelVisitor.SetIsSimulation (context == BattleContext.AI_SIMULATION);
			// Outside the DEFAULT context there is no presentation. FirstPlay or HowToBattle mode
			// selects FirstPlayPresentationVisitor, a pending quest tutorial selects
			// TutorialPresentationVisitor, and otherwise the plain visitor is used. The fourth
			// argument is true for draws and false in PutPiece.
			PresentationVisitor visitorPresentation =
				(context == BattleContext.DEFAULT) ?
				(ApplicationSettings.IsGameModeFirstPlay == false &&
				 ApplicationSettings.IsGameModeHowToBattle == false) ?
				(MainBattleBridge.NeedQuestTutorial() == false) ?
					new PresentationVisitor (Battle.BattleID, flipLines, IsPlayersTurn, true, BattleEnv) :
					new TutorialPresentationVisitor (Battle.BattleID, flipLines, IsPlayersTurn, true, BattleEnv) :
					new FirstPlayPresentationVisitor (Battle.BattleID, flipLines, IsPlayersTurn, true, BattleEnv) :
					(PresentationVisitor)null;
			TStateMachine.Traverse(modelVisitor, visitorPresentation, "START", "2K");
			// A static path, overwritten by each Draw and PutPiece.
			BattleAnimationScheduler.Path = modelVisitor.Path;
			current_deck.ExpandTotalHP (modelVisitor.Self_TotalHP);
			current_deck.CurrentHP = modelVisitor.Self_CurrentHP_Drawing;
			oppo_deck.ExpandTotalHP (modelVisitor.Opponent_TotalHP);
			oppo_deck.CurrentHP = modelVisitor.Opponent_CurrentHP_Drawing;
			modelVisitor.CellModifyRegistroy.Modify(Board);

			ProtectionCounter.DoLazyRemoving (false); //1ターン経過，持続①持ちの防壁を消す
			
			if (context != BattleContext.AI_SIMULATION) {
				this.BattleKPI.AddSpecialDamage(TurnCount, modelVisitor); //特殊反映ダメージ値を加算
			}
			// The state after drawing is recorded as the situation before putting.
			if(this.BattleRecords != null) this.BattleRecords.SetPrePutSituation(this, modelVisitor);

			return (visitorPresentation == null) ? Routine2.Empty() : visitorPresentation.Presentation;
		}

		/// <summary>
		/// BOARD
		/// </summary>
		public GameBoardModel Board { get; set; }
		[JsonIgnore]
		public bool HasPlayerPuttableCell { get { return Board.HasPuttableCell(PlayersRegion); } }
		[JsonIgnore]
		public bool HasOpponentPuttableCell { get { return Board.HasPuttableCell(OpponentsRegion); } }

		[JsonIgnore]
		public List<ICell> PlayerPuttableCells { get { return Board.PuttableCells(PlayersRegion); } }
		[JsonIgnore]
		public List<ICell> OpponentPuttableCells { get { return Board.PuttableCells(OpponentsRegion); } }


		public string StageNameText {
			get { return string.Format("{0}{1}/{2} ", BattleEnv.StageName, this.Battle.BattleID, BattleEnv.Waves); }
		}
		public ExtraBattleNotification ExtraBattle { get { return BattleEnv.ExtraBattle; } }
		public bool HasExtraBattle { get { return ExtraBattle.HasExtraBattle; } }
		public void SetExtraBattle (ExtraBattleNotification extraBattle) {
			BattleEnv.SetExtraBattle(extraBattle);
		}


		/// <summary>
		/// EDIT CARD
		/// </summary>
		/// <param name="region">Region.</param>
		/// <param name="card">Card.</param>
		bool ValidatePlace(Region region, ICard card) {
			//Check if there's objects refered
			if (card == null) {
				throw new Exception("card is null.\n");
			}
			string uqId = card.UqId;
			if (string.IsNullOrEmpty(uqId)) {
				throw new Exception("card internalID is invalid.\n");
			}
			//throw exception if there's no any card matched by given cardId.
			var deck = (region == PlayersRegion) ? PlayersDeck : OpponentsDeck;
			if (!deck.BackStage.IsEntried(uqId)) {
				throw new Exception("there's no such a card '" + uqId + "' in the entried cards. try again.");
			}
			return true;
		}

		/// <summary>
		/// The current and opposing decks always follow CurrentRegion, not the region argument.
		/// BattleRecords is handed to the visitor only when reqRecords is true, and each visitor
		/// gets a new CurseExtractor over the state machine and both decks.
		/// </summary>
		private ModelVisitor CreateModelVisitor (Region region, ICard card, IFlipLines fList, bool reqRecords, List<ICell> beforeFilledCells) {
			MutableDeckModel current_deck, opponent_deck;
			current_deck = GetDeckByRegion(CurrentRegion);
			opponent_deck = GetDeckByRegion(BattleUtils.InvertRegion(CurrentRegion));
			
			ModelVisitor visitorModel =	new ModelVisitor (
				region, card, current_deck, opponent_deck,
				Board, Battle, PlayersRegion, OpponentsRegion,
				fList, TurnCount, PenetrateRegistory, ConfusionRegistry, ChargedValueRegistry,
				ProtectionCounter, BattleKPI, reqRecords ? BattleRecords : null,
				this.TrapComboStatusManager, new CurseExtractor(TStateMachine, current_deck, opponent_deck)
			);
			
			visitorModel.FilledCell_BeforePutPiece = beforeFilledCells;
			
			return visitorModel;
		}

		/// <summary>
		/// Places a card for the side whose turn it is and runs the state machine from 3A. The
		/// piece goes on the board and both skills get its location before the traversal, so skills
		/// see the new piece. Afterwards HP and cell changes are applied, the card is submitted to
		/// the back stage, and records, KPI and NPC chat are updated before the turn advances.
		/// </summary>
		public IEnumerator PutPiece (Region region, ICard card, int col, int row, BattleContext context) {
			if (ValidatePlace(region, card) == false) return Routine.Empty (); //ERROR INTERCEPT

			var filledCells_beforePutPiece = Board.FilledCells.Select(c => (c as GameBoardCellModel).Clone()).Cast<ICell>().ToList();
			var flipLines = Board.PutPiece (region, card, col, row);
			var loc = new Location (col, row);
			card.Skill_Primary.SetLocation(loc);
			card.Skill_Secondary.SetLocation(loc);

			var modelVisitor = CreateModelVisitor(region, card, flipLines, true, filledCells_beforePutPiece);

			PresentationVisitor visitorPresentation =
				(context == BattleContext.DEFAULT) ?
				(ApplicationSettings.IsGameModeFirstPlay == false && 
				 ApplicationSettings.IsGameModeHowToBattle == false) ?
				(MainBattleBridge.NeedQuestTutorial() == false) ?
				 new PresentationVisitor (Battle.BattleID, flipLines, IsPlayersTurn, false, BattleEnv) :
				 new TutorialPresentationVisitor (Battle.BattleID, flipLines, IsPlayersTurn, false, BattleEnv) : 
				 new FirstPlayPresentationVisitor (Battle.BattleID, flipLines, IsPlayersTurn, false, BattleEnv) : 
				 (PresentationVisitor)null;

			TStateMachine.Traverse(modelVisitor, visitorPresentation, "3A");
			BattleAnimationScheduler.Path = modelVisitor.Path;
			var self = GetDeckByRegion(CurrentRegion);
			var oppo = GetDeckByRegion(BattleUtils.InvertRegion(CurrentRegion));
			// HP percentages are taken before the visitor's results are written, so
			// ReversalCountModel can compare each side before and after this placement.
			var self_prev_hprate = self.HPPercent;
			var oppo_prev_hprate = oppo.HPPercent;
			self.ExpandTotalHP(modelVisitor.Self_TotalHP);
			self.CurrentHP = modelVisitor.Self_CurrentHP;
			oppo.ExpandTotalHP(modelVisitor.Opponent_TotalHP);
			oppo.CurrentHP = modelVisitor.Opponent_CurrentHP;
			modelVisitor.CellModifyRegistroy.Modify(Board);
			self.BackStage.Submit(card);
			//Record this event
			if(this.BattleRecords != null) this.BattleRecords.SetPostPutSituation (this, modelVisitor, col, row);
			//KPI
			if (context != BattleContext.AI_SIMULATION) {
				this.ReversalCountModel.CheckReversal (self_prev_hprate, self.HPPercent, oppo_prev_hprate, oppo.HPPercent);
				//****** composing with protection damage
				this.BattleKPI.AddPhysicsDamage(card.UqId, modelVisitor.ATK_WithProtection);
				this.BattleKPI.AddSpecialDamage(TurnCount, modelVisitor); //特殊反映ダメージ値を加算
				this.BattleKPI.AddFlipCount(modelVisitor);

				// The cell looked up here is read after the visitor's cell changes have been
				// applied to the board.
				this.BattleKPI.AddCellTypePiecePlaced(card.UqId, Board.GetCellByLocation (loc));
			}
			//Check ConditionsOfNPCs
			Chat.NPCChatProxy.Instance.CheckCondition (this, modelVisitor);
			TurnCount ++;
			return (visitorPresentation == null) ? Routine2.Empty() : visitorPresentation.Presentation;
		}

		/// <summary>
		/// True when the current BattleID equals the number of waves, e.g. battle 3 of 3.
		/// </summary>
		internal bool IsLastWave { get { return this.Battle.BattleID == BattleEnv.Waves; } }

		/// <summary>
		/// Tries a placement without a presentation and without handing records to the visitor. It
		/// changes no HP, TurnCount or back stage, and buff state is restored from a snapshot
		/// afterwards. It returns the visitor's path, the tried location and the combo location.
		/// </summary>
		public ComboablePair PutPiece_Simulation (Region region, ICard card, ILocation location) {
			BuffRegistry.SnapShot ();
	        var filledCells_beforePutPiece = this.Board.FilledCells.Select(c => (c as GameBoardCellModel).Clone()).Cast<ICell>().ToList();
			IFlipLines flipLines = Board.PutPiece (region, card, location.Col, location.Row);
			string placeskillUqiD = card.Skill_Primary.UqId;
			// Looks for the card's primary skill among the skills created by state 3D. If none
			// matches, no location is set or cleared.
			var skillToSetLocation = TStateMachine.GetState("3D")
				.CreatingSkill
				.FirstOrDefault(s => s.UqId == placeskillUqiD);
			if (skillToSetLocation != null) skillToSetLocation.SetLocation(location);
			var modelVisitor = CreateModelVisitor(region, card, flipLines, false, filledCells_beforePutPiece);
			modelVisitor.SetIsSimulation (true);
			TStateMachine.Traverse(modelVisitor, null, "3A");
			// The location is cleared after the traversal, so it does not carry over into later
			// traversals.
			if (skillToSetLocation != null) skillToSetLocation.SetLocation(null);
			BuffRegistry.RevertToSnapShot ();
			if(this.BattleRecords != null) this.BattleRecords.SetCardSkillLocationInfo (this, card, region, modelVisitor.Path, location, modelVisitor.InvokedComboLoc);

			return new ComboablePair (modelVisitor.Path, location, modelVisitor.InvokedComboLoc);
		}

		/// <summary>
		/// Copies the battle through the first constructor; PieceAtlasDifference is passed through,
		/// so the clone uses the same object. Board, decks and state machine are cloned, then
		/// pointed at the cloned cards by FixReference over the combined card list. The clone
		/// shares the same BattleRecords object, and its Uid stays 0.
		/// </summary>
		public GameMaster Clone () {
			var clone = new GameMaster (this.Battle.Clone(), this.BattleEnv.Clone(), this.RewardRegistry.Clone(), this.PieceAtlasDifference) {
				Board = this.Board.Clone(),
				PlayersDeck = this.PlayersDeck.Clone(),
				OpponentsDeck = this.OpponentsDeck.Clone(),
				HasPlayerInitiative = this.HasPlayerInitiative,
				TStateMachine = this.TStateMachine.Clone(),
				TurnCount = this.TurnCount,
				DrawnTurn = new List<int>(this.DrawnTurn),
				ReversalCountModel = this.ReversalCountModel.Clone(),
				PenetrateRegistory = this.PenetrateRegistory.Clone(),
				ConfusionRegistry = this.ConfusionRegistry.Clone(),
				ChargedValueRegistry = this.ChargedValueRegistry.Clone(),
				ProtectionCounter = this.ProtectionCounter.Clone()
			};

			var deck = clone.PlayersDeck.AllCards.Concat(clone.OpponentsDeck.AllCards);
			clone.PlayersDeck.FixReference(deck);
			clone.OpponentsDeck.FixReference(deck);
			clone.Board.FixReference(deck);
			clone.TStateMachine.FixReference(deck);
			//Clone Trapmanager
			clone.TrapComboStatusManager = this.TrapComboStatusManager.Clone();

			clone.BattleRecords = this.BattleRecords;
			//Clone KPI
			clone.BattleKPI = this.BattleKPI.Clone();
			return clone;
		}

		/// <summary>
		/// Resets skills on whichever decks exist; it does nothing when Initialize never ran.
		/// </summary>
		public void Destroy () {
			if(PlayersDeck != null)		PlayersDeck.ResetAllSkills ();
			if(OpponentsDeck != null)	OpponentsDeck.ResetAllSkills ();
		}

		/// <summary>
		/// The hash is just the Uid value.
		/// </summary>
		public override int GetHashCode() {
			return Uid;
		}

		/// <summary>
		/// Compares only the two decks, turn count, board and initiative; the state machine,
		/// registries and KPI are not checked. Each comparison result is logged. A null argument or
		/// a non-GameMaster argument returns false.
		/// </summary>
		public override bool Equals(object obj) {
			if(obj == null) return false;
			var g = obj as GameMaster;
			if(g == null) return false;
			var equalDeckPlayers = g.PlayersDeck.Equals(this.PlayersDeck);
			var equalDeckOppo = g.OpponentsDeck.Equals(this.OpponentsDeck);
			var equalTurnCount = g.TurnCount == this.TurnCount;
			var equalBoard = g.Board.Equals(Board);
			var equalInitiative = g.HasPlayerInitiative == this.HasPlayerInitiative; 
			Debug.Log(string.Format("isEqPlayersDeck:{0}\nisEqOpponentDeck:{1}\nisEqTurnCount:{2}\nisEqBoard:{3}\nisEqInitiative:{4}",
				equalDeckPlayers, equalDeckOppo, equalTurnCount, equalBoard, equalInitiative));
			return equalDeckPlayers && equalDeckOppo && equalTurnCount && equalBoard && equalInitiative;
		}
	}
}
