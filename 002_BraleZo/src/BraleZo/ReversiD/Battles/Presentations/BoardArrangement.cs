/*
 * Puts the opponent's preset characters on the board and shows their battle UI, returning each
 * step as an IEnumerator built with Routine2 for a coroutine to run. A cell takes part when its
 * PresetCharacterIndex is nonzero, and that index picks a card from the opponent deck registered
 * for the current battle ID. SetActivePresetCharacter recolours and activates the piece of each
 * filled cell.
 */
using System.Collections;
using BraleZo.ReversiD.Utils;
using System;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Skills;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Battles.Presentations
{
	public static class BoardArrangement
	{
		public static IEnumerator SetPresetCharacter(GameMaster gameMaster)
		{
			// The deck lookup and the BuffRegistry reset run as soon as this method is called,
			// before the returned routine starts; the cell filter also runs here because ToArray
			// forces the query.
			var deck = DeckRegistry.Instance.GetDeck(
				PlayerType.OPPONENT, gameMaster.Battle.BattleID);

			BuffRegistry.Initialize();

			// 初期配置の人が、盤の上に現れる
			return Routine2.Parallel(
				gameMaster.Board.AllCells
					.Where(cell2 => (cell2.PresetCharacterIndex != 0)) // #15288
					.Select(cell =>
					Routine2.Func(() =>
					{
						var card = deck.GetCardByIndex(cell.PresetCharacterIndex);
						DevTools.UpdateTurnStateMachine(
							gameMaster,
							gameMaster.OpponentsDeck.Region,
						    card as ImmutableCardModel,
							cell.Col, cell.Row, true, true);
					})
				).ToArray()
			);
		}

		/// <summary>
		/// すでに配置されているPCたちを転場(?)させる
		/// </summary>
		/// <returns>The active preset character.</returns>
		/// <param name="gameMaster">Game master.</param>
		public static IEnumerator SetActivePresetCharacter(GameMaster gameMaster)
		{
			// PresetCharacterが配置されている場所に、猶予期間ゼロで配置する
			return Routine2.Lazy(() =>
				Routine2.Parallel(
					gameMaster.Board.FilledCells.Select(cell =>
						Routine2.Lazy(() =>
							Routine2.Parallel(
								Routine2.Func(() =>
									{
										// リージョンの色を切り替える
										GameBoardView.Instance[
											cell.Col, cell.Row].Piece.Region = cell.Region;
										((UnityEngine.Component)GameBoardView.Instance[
											cell.Col, cell.Row].Piece
											).gameObject.SetActive(true);
									})
							)
						)
					).ToArray()
				)
			);
		}

		/// <summary>
		/// はじめからいるキャラのバトルUI表示
		/// バトル開始時とか、リワインドとか
		/// </summary>
		/// <returns>The active preset character.</returns>
		/// <param name="gameMaster">Game master.</param>
		public static IEnumerator ShowUpPresetCharacter(GameMaster gameMaster)
		{
			// Boards without preset indexes get an empty routine, so no deck is fetched.
			if (!gameMaster.Board.HasPresetCharacterIndexes)
			{
				return Routine2.Empty();
			}

			// Fetched once per call and captured by every per-cell closure below.
			var deck = DeckRegistry.Instance.GetDeck(
				PlayerType.OPPONENT, gameMaster.Battle.BattleID);

			/// カード出現時のウインド音用カウンター
			/// 自枠除く
			int counter = 0;

			// PresetCharacterが配置されている場所に、猶予期間ゼロで配置する

			return Routine2.Lazy(() =>
					Routine2.Serial(Routine2.Parallel(
					gameMaster.Board.AllCells
						.Where(cell2 => (cell2.PresetCharacterIndex != 0)) // #15288
						.Select(cell =>
						{
						// 初期配置（PresetCharacter）が置かれる

							// バトルUIの復活のため、データの取得はこの場か、再度この
							// メソッドを実行する前に行う必要がある
							var card = deck.GetCardByIndex(cell.PresetCharacterIndex);
							// The primary skill definition goes through
							// ReplaceSkillDefForClockSkill before SkillFactory builds the skill,
							// and that one skill feeds both ShowFX and the status icon below.
							var skillDef = SkillUtils.ReplaceSkillDefForClockSkill(
								card.Skill_Primary);
							var skill = SkillFactory.Create(skillDef);
							// Starts as an empty parallel group that the CreatePiece callback
							// fills with the appear animation; it comes after CreatePiece in the
							// serial chain, so it is reached once CreatePiece has had its chance
							// to add to it.
							var pieceAnimation = Routine2.Parallel();

							// For each cell, piece creation, its animation, skill icons, then FX
							// followed by clock views run in order, while HP bar recovery and the
							// status icon routine run beside that chain.
							return Routine2.Lazy(() => Routine2.Serial(
								Routine2.Parallel(
									Routine2.Serial(

							// 配置されるときのアニメーション
								DevTools.CreatePiece(
									gameMaster,
									gameMaster.OpponentsDeck.Region,
									card as ImmutableCardModel,
									cell.Col, cell.Row,
									true, true,
									piece =>
									{
										// #25668 ウインド音調整
										float delay = counter * 0.1f;
										// counter is shared by every cell of one call and starts
										// at 0 on each call, so the first piece waits 0 s, the
										// second 0.1 s and the third 0.2 s before its animation
										// and sound.
										counter++;

										pieceAnimation.Add(Routine2.Serial(
											Routine2.Wait(delay),
											Routine2.Parallel(
												GamePieceBehaviour
													.AppearPieceAnimationTask(piece),
												Routine2.Func(() =>
													AudioManager.PlayAudioEvent("sfx_btl003"))
												)));
									}),

								pieceAnimation,


							// バトルの表示物
									Routine2.Lazy(() =>
										SkillIconLv.ShowAll()
									),

									Routine2.Lazy(() => Routine2.Serial(
											ShowFX(gameMaster, skill),
											Routine2.Lazy(() =>
												Battles.Views.AbstractClockView.ShowAll())))
									),

									BattleRecovery.RecoveryHpBar(gameMaster),
									StatusIconPresentation.AddStatusIcon(
										skill,
										gameMaster.PlayersRegion, false)
								)
							));
						})
						.ToArray()
						)
					)
				);
		}

		static IEnumerator ShowFX(GameMaster gameMaster, ISkill skill)
		{
			return ShowFX(gameMaster.PlayersRegion, gameMaster.IsPlayersTurn, skill, gameMaster.TrapComboStatusManager);
		}

		public static IEnumerator ShowFX(Region region, bool isPLayersTurn, ISkill skill, TrapComboStatusManager tcm)
		{
			var fxId = ParticleManager.GetFxIdBySkill(skill, tcm);

			// The FX id depends on the skill and the trap combo state; the effect is placed at the
			// origin with unit scale and no rotation, and the last flag is true only for keep
			// skills that are not traps.
			return BattlePresentation.FXOnBoard(region, isPLayersTurn, skill,
				fxId, UnityEngine.Vector3.zero, UnityEngine.Vector3.one, UnityEngine.Quaternion.identity,
				skill.IsKeep && !skill.IsTrap
			);
		}

	}
}
