/*
 * Holds the whole state of one battle (both decks, the board, the turn count, who moves first and
 * the turn state machine) and runs each turn step against it. Draw runs the state machine from
 * "START" to "2K", PutPiece runs it from "3A", and Pass runs it from "5B" to "END". Each builds a
 * ModelVisitor that carries the model changes and, when presentation is wanted, a presentation
 * visitor whose Presentation enumerator is returned for the caller to play. After the first
 * constructor, Initialize must run before any turn method, because it creates the state machine,
 * DrawnTurn and the decks those methods use. Clone gives an independent copy for lookahead, with
 * card references re-linked into the copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Behaviour;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Chat;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;

using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Models
{
		public class GameMaster : ITurnCountKeeper
		{
				/// <summary>
				/// Counter shared by every instance. The JSON constructor and Initialize take the
				/// next value from it for Uid.
				/// </summary>
				static int sid;
				
				/// <summary>
				/// Not serialized, so a deserialized instance gets a fresh Uid from sid instead of
				/// the saved one. GetHashCode returns it.
				/// </summary>
				[JsonIgnore]
				public int Uid { get; private set; }
				public Battle Battle { get; private set; }
				public BattleInitialInfo BattleEnv { get; private set; }

				public TurnStateMachine TStateMachine { get; private set; }
				/// <summary>
				/// Turn numbers on which Draw has run. IsAlreadyDrawnThisTurn checks it against
				/// TurnCount.
				/// </summary>
				public List<int> DrawnTurn { get; private set; }
				public ReversalCountModel ReversalCountModel { get; private set; }
				public RewardRegistry RewardRegistry { get; private set; }
				public BattleKPI BattleKPI { get; private set; }
				/// <summary>
				/// Not serialized. It is only created by the first constructor in PvP mode, and the
				/// JSON constructor sets it to null, so every use below is null-guarded.
				/// </summary>
				[JsonIgnore]
				public BattleRecords BattleRecords { get; private set; }
				public PenetrateRegistory PenetrateRegistory { get; private set; }

				/// <summary>
				/// Private but serialized through JsonProperty. It is handed to every ModelVisitor
				/// so trap and combo status carries across turns.
				/// </summary>
				[JsonProperty]
				TrapComboStatusManager _trapComboStatusManager;
				//=======================================
				// commands
				//=======================================
				public GameMaster(Battle battle, BattleInitialInfo battleEnv, RewardRegistry rewardRegistry)
				{
						// Null arguments are replaced with empty instances. The decks, state
						// machine, DrawnTurn and ReversalCountModel stay null and Uid keeps its
						// default until Initialize runs.
						this.Battle = battle ?? new Battle();
						this.BattleEnv = battleEnv ?? new BattleInitialInfo();
						this.RewardRegistry = rewardRegistry ?? new RewardRegistry();
						this.Board = new GameBoardModel();
						// Placeholder KPI with no deck. Initialize replaces it with one built from
						// the player's deck.
						this.BattleKPI = new BattleKPI (null);
						this.PenetrateRegistory = new PenetrateRegistory();
						if (ApplicationSettings.IsGameModePvP) this.BattleRecords = new BattleRecords();
				}

				/// <summary>
				/// Json.NET matches these parameter names to the serialized property names to
				/// restore a saved battle. BattleKPI falls back to an empty instance, and
				/// BattleRecords is always dropped.
				/// </summary>
				[JsonConstructor]
				public GameMaster(BattleInitialInfo battleEnv, Battle battle, MutableDeckModel playersDeck, MutableDeckModel opponentsDeck, 
								  int turnCount, GameBoardModel board, bool hasPlayerInitiative,
								  TurnStateMachine tStateMachine, List<int> drawnTurn, ReversalCountModel reversalCountModel,
								  RewardRegistry rewardRegistry, BattleKPI battleKPI, TrapComboStatusManager trapComboStatusManager, PenetrateRegistory penetrateRegistory)
				{
						this.BattleEnv = battleEnv;
						this.Battle = battle;
						this.PlayersDeck = playersDeck;
						this.OpponentsDeck = opponentsDeck;
						this.TurnCount = turnCount;
						this.Board = board;
						this.HasPlayerInitiative = hasPlayerInitiative;
						Uid = sid++;
						this.TStateMachine = tStateMachine;
						this.DrawnTurn = drawnTurn;
						this.ReversalCountModel = reversalCountModel;
						this.RewardRegistry = rewardRegistry;
						this.BattleKPI = battleKPI ?? new BattleKPI(null);
						this._trapComboStatusManager = trapComboStatusManager;
						this.BattleRecords = null;
						this.PenetrateRegistory = penetrateRegistory;
				}

				/// <summary>
				/// Resets the battle to turn 1 with the given decks and lays out the board chosen
				/// by the environment for this BattleID. In PvP it does not set initiative, so
				/// HasPlayerInitiative and the deck regions stay as they are until
				/// DecideAttackFirst(bool) runs.
				/// </summary>
				public void Initialize(MutableDeckModel deck_player, MutableDeckModel deck_opponent)
				{
						Uid = sid++;
						PlayersDeck = deck_player;
						OpponentsDeck = deck_opponent;
						TurnCount = 1;
						Board.Initialize(BattleEnv.GetEnv(Battle.BattleID).BoardId);
						// Must come after the decks are assigned, because DecideAttackFirst calls
						// SetPlayerRegion, which writes to both decks.
						if (!ApplicationSettings.IsGameModePvP) DecideAttackFirst();
						TStateMachine = new TurnStateMachine();
						DrawnTurn = new List<int>();
						_trapComboStatusManager = new TrapComboStatusManager();
						this.ReversalCountModel = new ReversalCountModel();
						this.BattleKPI = new BattleKPI (deck_player);

						// Marks the player's back-stage entry whose UqId matches the environment's
						// helper card as the helper. When there is no helper card, no entry is
						// marked.
						var helperCard = BattleEnv.HelperCard;
						PlayersDeck.BackStage.Entries.ForEach(card => {
								if (helperCard != null && helperCard.UqId == card.UqId) {
										card.IsHelper = true;
										Debug.Log (string.Format ("[Battle] {0}を助っ人に登録", card));
								}
						});
				}

				public override string ToString()
				{
						// Multi-section debug dump of the whole battle state.
						return string.Format("GameMaster[{0}]\n----------------------\n\n{1}\n----------------------\n\n{2}\n----------------------\n\nPLAYER\n\n{3}\n----------------------\n\nENEMY\n\n{4}\n----------------------\n\nBoard [{5}]\n\n{6}\n----------------------\n\nKPI\n{7}",
								Uid, BattleEnv, Battle, PlayersDeck, OpponentsDeck, BattleEnv.GetEnv(Battle.BattleID).BoardId, Board, BattleKPI);
				}

				public void OnPreparePvPBattle()
				{
						// PvP-only in effect, since BattleRecords is null in every other mode.
						if (BattleRecords != null) BattleRecords.Initialize(this);
				}

				public void SetBattleStartTime()
				{
						if (BattleRecords != null) BattleRecords.SetStartTime();
				}

				//=======================================
				[JsonIgnore]
				public Region PlayersRegion
				{
						// Falls back to region 0 while the deck is not yet assigned.
						get { return PlayersDeck != null ? PlayersDeck.Region : 0; }
				}

				[JsonIgnore]
				public Region OpponentsRegion
				{
						get { return OpponentsDeck != null ? OpponentsDeck.Region : 0; }
				}

				[JsonIgnore]
				public Region CurrentRegion
				{
						// Turn parity picks the side to move. With HasPlayerInitiative true, odd
						// turns (1, 3, ...) are PlayersRegion and even turns are OpponentsRegion.
						// With it false, turn 1 belongs to OpponentsRegion.
						get
						{
								Region region;
								if (this.HasPlayerInitiative) {
										region = (TurnCount % 2 == 1) ? PlayersRegion : OpponentsRegion;
								} else {
										region = (TurnCount % 2 == 0) ? PlayersRegion : OpponentsRegion;
								}
								return region;
						}
				}
				public MutableDeckModel PlayersDeck { get; private set; }

				public MutableDeckModel OpponentsDeck { get; private set; }

				/// <summary>
				/// Any region that is not PlayersRegion, including 0, yields OpponentsDeck.
				/// </summary>
				public MutableDeckModel GetDeckByRegion(Region region)
				{
						return (region == PlayersRegion) ? PlayersDeck : OpponentsDeck;
				}

				public Tribe GetDeckLeaderTribeByRegion(Region region)
				{
						return GetDeckByRegion(region).Tribe;
				}

				// 先行
				public bool HasPlayerInitiative { get; private set; }
				
				/// <summary>
				/// Reads the environment's map type for key 1 and throws on NONE. Quest mode gives
				/// the player the first move only on HEAVEN. PvP flips a coin: Random.value is in
				/// 0..1, so values of 0.5 or more mean the player moves first. HowToBattle always
				/// lets the player move first. Any other mode leaves the previous value.
				/// </summary>
				public bool DecideAttackFirst()
				{
						Env env = BattleEnv.GetMapTYpe (1);
						if(env == Env.NONE) throw new Exception("invalid value:"+env);
						if(ApplicationSettings.IsGameModeQuest){
								HasPlayerInitiative = (env == Env.HEAVEN);
						} else if(ApplicationSettings.IsGameModePvP) {
								HasPlayerInitiative = UnityEngine.Random.value >= 0.5f ;
						} else if(ApplicationSettings.IsGameModeHowToBattle) {
								HasPlayerInitiative = true ;
						}
						Debug.Log (string.Format ("[Battle] DecideAttackFirst HasPlayerInitiative:{0}",HasPlayerInitiative));
						SetPlayerRegion ();
						return HasPlayerInitiative;
				}
				/// <summary>
				/// Sets initiative from a value decided elsewhere, then relabels the deck regions
				/// the same way as the other overload.
				/// </summary>
				public bool DecideAttackFirst(bool hasPlayerInitiative)
				{
						this.HasPlayerInitiative = hasPlayerInitiative;
						Debug.Log (string.Format ("[Battle] @DecideAttackFirst HasPlayerInitiative:{0}",HasPlayerInitiative));
						SetPlayerRegion ();
						return this.HasPlayerInitiative;
				}

				/// <summary>
				/// Region.PLAYER labels whichever deck moves first, not always the local player's.
				/// For example, if the opponent moves first, OpponentsDeck gets Region.PLAYER. Both
				/// decks must be non-null here.
				/// </summary>
				public void SetPlayerRegion(){
						PlayersDeck.SetRegion (this.HasPlayerInitiative ? Region.PLAYER : Region.OPPONENT);
						OpponentsDeck.SetRegion (this.HasPlayerInitiative ? Region.OPPONENT : Region.PLAYER);
				}

				public bool CheckEndOfGame()
				{
						// Returns only whether a result exists; the result itself is discarded.
						return Battle.CheckEndOfGame(Board, PlayersDeck, OpponentsDeck, HasPlayerInitiative).HasResult;
				}

				public bool UpdateBattleResult()
				{
						return Battle.UpdateBattleResult(Board, PlayersDeck, OpponentsDeck, TurnCount, BattleEnv.BattleTotal, HasPlayerInitiative);
				}

				//=======================================
				// ターン制御
				//=======================================
				public int TurnCount { get; set; }

				[JsonIgnore]
				public bool IsPlayersTurn
				{
						get { return CurrentRegion == PlayersRegion; }
				}

				public bool IsTurnRegion(Region region, bool whetherPlayersRegion)
				{
						// whetherPlayersRegion picks which side's region is compared: true
						// compares with PlayersRegion, false with OpponentsRegion.
						return !whetherPlayersRegion ? region == OpponentsRegion : region == PlayersRegion;
				}

				/// <summary>
				/// Not an iterator, so the model updates and TurnCount++ happen at call time. Only
				/// the returned enumerator is deferred presentation.
				/// </summary>
				public IEnumerator Pass()
				{
						if (BattleRecords != null) BattleRecords.SetPassSituation(this);

						// A pass has no card and no flip lines, and IsPassTraverse marks the
						// traversal so states can tell it apart from a placement.
						var visitor = CreateModelVisitor(CurrentRegion, null, null, true, null);
						visitor.IsPassTraverse = true;
						var pvisitor = new PresentationVisitor( Battle.BattleID, null, IsPlayersTurn, false, BattleEnv);

						TStateMachine.Traverse(visitor, pvisitor, "5B", "END");

						// CurrentRegion is read before TurnCount++, so self is the passing side's
						// deck.
						MutableDeckModel self = GetDeckByRegion(CurrentRegion);
						MutableDeckModel oppnt = GetDeckByRegion(BattleUtils.InvertRegion(CurrentRegion));

						// HP lives in the visitor during traversal and is copied back to the decks
						// afterwards.
						self.CurrentHP = visitor.Self_CurrentHP;
						oppnt.CurrentHP = visitor.Opponent_CurrentHP;

						this.BattleKPI.AddFlipCount(visitor);

						TurnCount++;

						return pvisitor.Presentation;

				}

				[JsonIgnore]
				public bool IsAlreadyDrawnThisTurn
				{
						get { return DrawnTurn.Contains(TurnCount); }
				}

				/// <summary>
				/// Draw opens a turn but does not advance TurnCount; the turn is closed by PutPiece
				/// or Pass.
				/// </summary>
				public IEnumerator Draw(Region region, bool noNeedPresentation = false)
				{
						if (BattleRecords != null) BattleRecords.SetPreDrawSituation(this);

						DrawnTurn.Add(TurnCount);
						// Clears BuffRegistry at the start of each drawn turn.
						BuffRegistry.Initialize();

						var newFLines = new FlipLineList();
						var deck = GetDeckByRegion(CurrentRegion);
						// Clones the filled cells before the traversal so the visitor can compare
						// the board before and after.
						var filledCells = Board.FilledCells.Select(c => ((GameBoardCellModel)c).Clone()).Cast<ICell>().ToList();
						var visitor = CreateModelVisitor(
								region, deck.BackStage.LastSubmit, newFLines, true,
								filledCells
						);

						// No presentation when noNeedPresentation is true. First-play and how-to
						// modes take precedence, then the quest tutorial, then the standard
						// visitor.
						var pvisitor = noNeedPresentation ? null :
								ApplicationSettings.IsGameModeFirstPlay || ApplicationSettings.IsGameModeHowToBattle
								? new FirstPlayPresentationVisitor(Battle.BattleID, newFLines, IsPlayersTurn, true, BattleEnv)
								: MainBattleBridge.NeedQuestTutorial() ? new TutorialPresentationVisitor(Battle.BattleID, newFLines, IsPlayersTurn, true, BattleEnv)
																 	  : new PresentationVisitor(Battle.BattleID, newFLines, IsPlayersTurn, true, BattleEnv);

						TStateMachine.Traverse(visitor, pvisitor, "START", "2K");

						// Static handoff of the traversal path to the animation scheduler.
						BattleAnimationScheduler.Path = visitor.Path;
						if (BattleRecords != null) BattleRecords.SetPrePutSituation(this, visitor);

						// When presentation is skipped, an empty routine keeps the return type
						// usable.
						return pvisitor != null ? pvisitor.Presentation : Routine2.Empty();
				}

				//=======================================
				// 盤面情報
				//=======================================
				public GameBoardModel Board { get; set; }

				[JsonIgnore]
				public bool HasPlayerPuttableCell
				{
						get { return Board.HasPuttableCell(PlayersRegion); }
				}

				[JsonIgnore]
				public bool HasOpponentPuttableCell
				{
						get { return Board.HasPuttableCell(OpponentsRegion); }
				}

				[JsonIgnore]
				public List<ICell> PlayerPuttableCells
				{
						get { return Board.PuttableCells(PlayersRegion); }
				}

				[JsonIgnore]
				public List<ICell> OpponentPuttableCells
				{
						get { return Board.PuttableCells(OpponentsRegion); }
				}

				/// <summary>
				/// Every failure throws, so this returns only true. A card must be non-null, have a
				/// non-empty UqId, and be among the region's entried back-stage cards.
				/// </summary>
				bool ValidatePlace(Region region, ICard card)
				{
						if (card == null) throw new Exception("card is null.\n");

						string iid = card.UqId;
						if (string.IsNullOrEmpty(iid)) throw new Exception("card internalID is invalid.\n");

						MutableDeckModel deck = (region == PlayersRegion) ? PlayersDeck : OpponentsDeck;
						if (!deck.BackStage.IsEntried(iid)) throw new Exception("there's no such a card '" + iid + "' in the entried cards. try again.");

						return true;
				}

				/// <summary>
				/// self and oppnt always come from CurrentRegion, whatever region is passed. When
				/// reqRecords is false, null records are passed so the visitor writes no battle
				/// records.
				/// </summary>
				private ModelVisitor CreateModelVisitor(Region region, ICard card, IFlipLines fList, bool reqRecords, List<ICell> beforeFilledCells)
				{
						MutableDeckModel self = GetDeckByRegion(CurrentRegion);
						MutableDeckModel oppnt = GetDeckByRegion(BattleUtils.InvertRegion(CurrentRegion));

						var visitor = new ModelVisitor(
								region,
								card,
								self,
								oppnt,
								Board,
								Battle,
								PlayersRegion,
								OpponentsRegion,
								fList,
								TurnCount,
								PenetrateRegistory,
								BattleKPI,
								reqRecords ? BattleRecords : null,
								_trapComboStatusManager
						);
						visitor.FilledCell_BeforePutPiece = beforeFilledCells;
						return visitor;
				}

				public IEnumerator PutPiece(Region region, ICard card, int col, int row, bool noNeedPresentation = false)
				{
						if (!ValidatePlace(region, card)) return Routine.Empty();

						// Snapshot of the filled cells taken before Board.PutPiece changes the
						// board.
						var filledCells = Board.FilledCells.Select(c => ((GameBoardCellModel)c).Clone()).Cast<ICell>().ToList();
						var fList = Board.PutPiece(region, card, col, row);

						var loc = new Location(col, row);
						// Both of the card's skills learn where it was placed before the state
						// machine runs.
						card.Skill_Primary.SetLocation(loc);
						card.Skill_Secondary.SetLocation(loc);

						var visitor = CreateModelVisitor(region, card, fList, true, filledCells);

						PresentationVisitor pvisitor = noNeedPresentation ? null
								: ApplicationSettings.IsGameModeFirstPlay || ApplicationSettings.IsGameModeHowToBattle
								? new FirstPlayPresentationVisitor(Battle.BattleID, fList, IsPlayersTurn, false, BattleEnv)
								: MainBattleBridge.NeedQuestTutorial() ? new TutorialPresentationVisitor(Battle.BattleID, fList, IsPlayersTurn, false, BattleEnv)
																 : new PresentationVisitor(Battle.BattleID, fList, IsPlayersTurn, false, BattleEnv);
						
						TStateMachine.Traverse(visitor, pvisitor, "3A");

						BattleAnimationScheduler.Path = visitor.Path;

						MutableDeckModel self = GetDeckByRegion(CurrentRegion);
						MutableDeckModel oppnt = GetDeckByRegion(BattleUtils.InvertRegion(CurrentRegion));
						// HP percentages are captured before the visitor's totals are applied, so
						// ReversalCountModel sees the before and after of this placement.
						float prevSelf = self.HPPercent;
						float prevOppnt = oppnt.HPPercent;
						self.ExpandTotalHP(visitor.Self_TotalHP);
						self.CurrentHP = visitor.Self_CurrentHP;
						oppnt.ExpandTotalHP(visitor.Opponent_TotalHP);
						oppnt.CurrentHP = visitor.Opponent_CurrentHP;
						// Cell changes gathered during traversal are applied to the board only
						// after HP is settled.
						visitor.CellModifyRegistroy.Modify(Board);
						// Moves the card into its back stage's submitted cards; Draw later passes
						// BackStage.LastSubmit to its visitor.
						self.BackStage.Submit(card);

						if (BattleRecords != null) BattleRecords.SetPostPutSituation(this, visitor, col, row);

						ReversalCountModel.CheckReversal(prevSelf, self.HPPercent, prevOppnt, oppnt.HPPercent);
						this.BattleKPI.AddPhysicsDamage(card.UqId, visitor.ATK_WithProtection);
						this.BattleKPI.AddFlipCount(visitor);
						NPCChatProxy.Instance.CheckCondition(this,visitor);
						TurnCount++;
						return pvisitor != null ? pvisitor.Presentation : Routine2.Empty();
				}

				/// <summary>
				/// Runs the placement traversal without presentation or battle records to find the
				/// path and any combo locations. BuffRegistry is snapshotted and restored around
				/// it, and HP and TurnCount are left untouched.
				/// </summary>
				public ComboablePair PutPiece_Simulation(Region region, ICard card, ILocation location)
				{
						// 簡易シミュレーション
						BuffRegistry.SnapShot();
						var filledCells = Board.FilledCells.Select(c => ((GameBoardCellModel)c).Clone()).Cast<ICell>().ToList();
						var fList = Board.PutPiece(region, card, location.Col, location.Row);

						string placeskillUqiD = card.Skill_Primary.UqId;
						// Finds the card's primary skill among the skills created by state "3D"
						// and gives it the trial location. It is reset to null after the
						// traversal.
						ISkillDef placeSkill = TStateMachine.GetState("3D").CreatingSkill.FirstOrDefault(s => s.UqId == placeskillUqiD);
						if (placeSkill != null) placeSkill.SetLocation(location);
						ModelVisitor model = CreateModelVisitor(region, card, fList, false, filledCells);
						TStateMachine.Traverse(model, null, "3A");
						if (placeSkill != null) placeSkill.SetLocation(null);

						BuffRegistry.RevertToSnapShot();
						// Records the outcome when BattleRecords exists, even though the traversal
						// itself ran without records.
						if (BattleRecords != null) BattleRecords.SetCardSkillLocationInfo(this, card, region, model.Path, location, model.InvokedComboLoc);
						return new ComboablePair(model.Path, location, model.InvokedComboLoc);
				}
				//=======================================

				public GameMaster Clone()
				{
						// The first constructor supplies fresh registries and KPI; every other
						// member is overwritten with a copy below.
						var newMaster = new GameMaster(Battle.Clone(), BattleEnv.Clone(), RewardRegistry.Clone());
						newMaster.Board = Board.Clone();
						newMaster.PlayersDeck = PlayersDeck.Clone();
						newMaster.OpponentsDeck = OpponentsDeck.Clone();
						newMaster.HasPlayerInitiative = HasPlayerInitiative;
						newMaster.TStateMachine = TStateMachine.Clone();
						newMaster.TurnCount = TurnCount;
						newMaster.DrawnTurn = new List<int>(DrawnTurn);
						newMaster.ReversalCountModel = ReversalCountModel.Clone();
						newMaster.PenetrateRegistory = PenetrateRegistory.Clone();

						// FixReference re-points the cloned decks, board and state machine at the
						// same cloned card objects from both decks, so changes through one are
						// seen by the others.
						var allCards = newMaster.PlayersDeck.AllCards.Concat(newMaster.OpponentsDeck.AllCards);

						newMaster.PlayersDeck.FixReference(allCards);
						newMaster.OpponentsDeck.FixReference(allCards);
						newMaster.Board.FixReference(allCards);
						newMaster.TStateMachine.FixReference(allCards);

						newMaster._trapComboStatusManager = _trapComboStatusManager.Clone();
						// BattleRecords is shared with the source, not copied.
						newMaster.BattleRecords = this.BattleRecords;
						newMaster.BattleKPI = BattleKPI.Clone ();

						return newMaster;
				}

				public void Destroy()
				{
						// Clears skill state on both decks; decks that are null are skipped.
						if(PlayersDeck != null) PlayersDeck.ResetAllSkills();
						if(OpponentsDeck != null) OpponentsDeck.ResetAllSkills();
				}

				public override int GetHashCode()
				{
						return Uid;
				}

				public override bool Equals(object obj)
				{
						// Compares both decks, the board, TurnCount and initiative, and logs each
						// result. Uid and the other members are not compared.
						if (obj == null) return false;
						var gm = obj as GameMaster;
						if (gm == null) return false;
						var isEqPlayersDeck = gm.PlayersDeck.Equals(PlayersDeck);
						var isEqOpponentDeck = gm.OpponentsDeck.Equals(OpponentsDeck);
						var isEqTurnCount = gm.TurnCount == TurnCount;
						var isEqBoard = gm.Board.Equals(Board);
						var isEqInitiative = gm.HasPlayerInitiative == HasPlayerInitiative;
						UnityEngine.Debug.Log(string.Format("isEqPlayersDeck:{0}\nisEqOpponentDeck:{1}\nisEqTurnCount:{2}\nisEqBoard:{3}\nisEqInitiative:{4}",
								isEqPlayersDeck, isEqOpponentDeck, isEqTurnCount, isEqBoard, isEqInitiative));
						return isEqPlayersDeck && isEqOpponentDeck && isEqTurnCount && isEqBoard && isEqInitiative;
				}
		}
}
