/*
 * Places and reveals the opponent's preset pieces at the start of a battle, with each step
 * returned as a Routine2 coroutine for the caller to run. SetPresetCharacter looks up the opponent
 * deck for the battle and, for every cell with a nonzero preset index, records that deck card into
 * the turn state machine. SetActivePresetCharacter gives the board view's piece at each filled
 * cell that cell's region and makes it visible. ShowUpPresetCharacter creates the preset pieces
 * with staggered appear animations and sound, then shows skill levels, skill effects and clocks,
 * while HP bars and status icons update in parallel.
 */
using BraleZo.ReversiD.Battles.Models;
namespace BraleZo.ReversiD
{
	using System.Collections;
	using System.Linq;
	using Assets;
	using Common;
	using Models;
	using Battles.Models;
	using Presentations;
	using Skills;
	using Skills.Effects;
	using Utils;
	using Views;

	/// <summary>
	/// Board arrangement.
	/// </summary>
	public static class BoardArrangement
	{
		/// <summary>
		/// Sets the preset character.
		/// </summary>
		/// <returns>The preset character.</returns>
		/// <param name="gameMaster">Game master.</param>
		public static IEnumerator SetPresetCharacter(GameMaster gameMaster)
		{
			MutableDeckModel deck = DeckRegistry.Instance.GetDeck(PlayerType.OPPONENT, gameMaster.Battle.BattleID);
			// Buff state is reset before any placement routine is built, so the preset placements
			// start from freshly initialized buffs.
			BuffRegistry.Initialize();
			// Only cells with a nonzero PresetCharacterIndex get a routine, and ToArray builds all
			// of them at this point. The routines run together, each filing the opponent deck's
			// card at that index under the opponent region at the cell's column and row.
			return Routine2.Parallel(gameMaster.Board.AllCells.Where(cell2 => cell2.PresetCharacterIndex != 0).Select(cell => Routine2.Func(() => {
				ICard card = deck.GetCardByIndex(cell.PresetCharacterIndex);
				DevTools.UpdateTurnStateMachine(gameMaster, gameMaster.OpponentsDeck.Region, card as ImmutableCardModel, cell.Col, cell.Row);
			})).ToArray());
		}

		/// <summary>
		/// Sets the active preset character.
		/// </summary>
		/// <returns>The active preset character.</returns>
		/// <param name="gameMaster">Game master.</param>
		public static IEnumerator SetActivePresetCharacter(GameMaster gameMaster)
		{
			// FilledCells is read inside a lambda passed to Routine2.Lazy rather than when this
			// method is called.
			return Routine2.Lazy(() => Routine2.Parallel(gameMaster.Board.FilledCells.Select(cell => {
				return Routine2.Lazy(() => Routine2.Parallel(
					Routine2.Func(() => {
						GameBoardView.Instance[cell.Col, cell.Row].Piece.Region = cell.Region;
						GameBoardView.Instance[cell.Col, cell.Row].Piece.gameObject.SetActive(true);
					})
				));
			}).ToArray()));
		}

		/// <summary>
		/// Shows up preset character.
		/// </summary>
		/// <returns>The up preset character.</returns>
		/// <param name="gameMaster">Game master.</param>
		public static IEnumerator ShowUpPresetCharacter(GameMaster gameMaster)
		{
			// With no preset indexes on the board, an empty routine is returned and the deck
			// lookup is skipped.
			if (!gameMaster.Board.HasPresetCharacterIndexes) {
				return Routine2.Empty();
			}
			MutableDeckModel deck = DeckRegistry.Instance.GetDeck(PlayerType.OPPONENT, gameMaster.Battle.BattleID);
			// One counter is shared by every piece's creation callback, so the staggering runs
			// across the whole board and not per cell.
			int count = 0;
			return Routine2.Lazy(() => Routine2.Parallel(gameMaster.Board.AllCells.Where(cell2 => cell2.PresetCharacterIndex != 0).Select(cell => {
				ICard card = deck.GetCardByIndex(cell.PresetCharacterIndex);
				// The card's primary skill definition goes through the clock-skill replacement
				// before the skill is built. That skill then drives both the board effect and the
				// status icon.
				ISkillDef primary = SkillUtils.ReplaceSkillDefForClockSkill(card.Skill_Primary);
				ISkill skill = SkillFactory.Create(primary);
				// Starts empty and is filled by the CreatePiece callback, then runs next in the
				// same serial chain. As a result, the appear animation plays after the piece
				// exists.
				Routine2 pieceAnimation = Routine2.Parallel();
				return Routine2.Lazy(() => {
					return Routine2.Serial(
						Routine2.Parallel(
							Routine2.Serial(
								DevTools.CreatePiece(
									gameMaster, gameMaster.OpponentsDeck.Region, card as ImmutableCardModel, cell.Col, cell.Row,
									piece => {
										// The nth piece created waits n times 0.1 seconds, for
										// example the third piece (count 2) waits 0.2 seconds
										// before appearing.
										float delay = (count * 0.1f);
										count++;
										pieceAnimation.Add(
											Routine2.Serial(
												Routine2.Wait(delay),
												Routine2.Parallel(
													GamePieceBehaviour.AppearPieceAnimationTask(piece),
													Routine2.Func(() => AudioManager.PlayAudioEvent("sfx_btl003"))	// 駒配置音 
												)
											)
										);
									}
								),
								pieceAnimation,
								Routine2.Lazy(() => SkillIconLv.ShowAll()),
								Routine2.Lazy(() => Routine2.Serial(
									ShowFX(gameMaster, skill),
									Routine2.Lazy(() => ClockView.ShowAll())
								))
							),
							BattleRecovery.RecoveryHpBar(gameMaster),
							BattlePresentation.AddStatusIcon(skill, gameMaster.PlayersRegion, false)
						)
					);
				});
			}).ToArray()));
		}

		/// <summary>
		/// Takes the player's region and the current turn flag from the game master for the public
		/// overload.
		/// </summary>
		private static IEnumerator ShowFX(GameMaster gameMaster, ISkill skill)
		{
			return ShowFX(gameMaster.PlayersRegion, gameMaster.IsPlayersTurn, skill);
		}

		/// <summary>
		/// Shows the FX.
		/// </summary>
		/// <returns>The FX.</returns>
		/// <param name="region">Region.</param>
		/// <param name="isPLayersTurn">If set to <c>true</c> is players turn.</param>
		/// <param name="skill">Skill.</param>
		public static IEnumerator ShowFX(Region region, bool isPLayersTurn, ISkill skill)
		{
			string fxID = ParticleManager.GetFxIdBySkill(skill, true);
			// Traps are left out of the front-drawn case even when they are kept.
			return BattlePresentation.FXOnBoard(region, isPLayersTurn, skill, fxID, UnityEngine.Vector3.zero, UnityEngine.Vector3.one, UnityEngine.Quaternion.identity, skill.IsKeep && !skill.IsTrap);	// 初期配置のスキルの場合も手前に表示したいので、skill.IsFrontEffectではなくskill.IsKeepで制御
		}
	}
}
