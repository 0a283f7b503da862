/*
 * Builds the coroutine trees that animate skill activation in battle: cut-ins and voices, effect
 * text, attack multipliers, HP expansion, combo chains, camera-zoom revert and avoided-skill
 * effects. Most methods only compose Routine2.Serial, Parallel, Lazy and Then nodes, so nothing
 * visible happens until the caller iterates the returned IEnumerator, and Lazy postpones reading
 * positions and flags until then. PresentationVisitor carries shared state: CountUpComboCount sets
 * HasComboVoice and ComboCount, which later stop PlaySkillVoice, and the avoid methods queue
 * routines onto AvoidTask or AvoidTask_Trap instead of playing them, with AvoidTask_Trap run
 * inside RevertCamZoom. ModelVisitor supplies the model side, such as whose turn it is, the card,
 * the board and the flips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Gimmicks;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
namespace BraleZo.ReversiD.Presentations
{
   public static partial class BattlePresentation
	{
		/// <summary>
		/// スキル演出
		/// </summary>
		/// <returns>The skill.</returns>
		/// <param name="skill">Skill.</param>
		/// <param name="charId">切り抜き画像用のキャラID</param>
		/// <param name="voiceId">ボイス用のキャラID</param>
		static IEnumerator SkillCutin (ISkillDef skill, string charId, string voiceId, ModelVisitor mVisitor, PresentationVisitor visitor) {
			// On the player's turn the full cut-in plays if rich effects are on, otherwise the
			// mini one; on the opponent's turn traps show nothing and other skills show the mini
			// cut-in. A voice is attached only when the card has a rich voice. After the first
			// step, AppearCutIn runs only for the player's turn with rich effects.
			return Routine2.Serial(
			    mVisitor.IsPlayersTurn
				? Routine2.Parallel(
					(BattleAnimationScheduler.WithRichEffect ? SkillPresentation.CreateCutIn (skill) : MiniSkillCutin (skill)),
					(!mVisitor.Card.HasRichVoice)
				    ? Routine2.Empty()
				    : Routine2.Lazy(() => PlaySkillVoice(charId, voiceId, visitor))
                  )
				: skill.IsTrap
				? Routine2.Empty()
				: Routine2.Parallel(
					MiniSkillCutin (skill),
					(!mVisitor.Card.HasRichVoice)
				    ? Routine2.Empty()
				    : Routine2.Lazy(()=>PlaySkillVoice(charId, voiceId, visitor))
                  ),
                (mVisitor.IsPlayersTurn && BattleAnimationScheduler.WithRichEffect)
                    ? SkillPresentation.AppearCutIn(skill)
                    : Routine2.Empty()
                );
		}
        
        /// <summary>
        /// The outer Lazy checks the conditions only when the routine starts, so a flag set before
        /// that point, such as HasComboVoice from CountUpComboCount, silences the skill voice. It
        /// is also skipped for one character ID in first-play mode and whenever a last-shooting
        /// voice is pending.
        /// </summary>
        static IEnumerator PlaySkillVoice(string charId, string voiceId, PresentationVisitor visitor)
        {
            return Routine2.Lazy(() =>

                            (ApplicationSettings.IsGameModeFirstPlay && charId == "g809b") ||
                            visitor.HasLastShooting || visitor.HasComboVoice
                            ? Routine2.Empty()
                            : Routine2.Func(() => AudioUtils.PlayBattleVoice(voiceId, "skill")));
        }

		static IEnumerator MiniSkillCutin(ISkillDef skill)
		{
			// lazy starts as an empty serial routine and sits after the Func in the outer Serial,
			// so the show and hide steps that DisplayMiniSkillName adds at run time play straight
			// after it.
			var lazy = Routine2.Serial ();
			return Routine2.Serial (Routine2.Func (()=>DisplayMiniSkillName (lazy, skill)), lazy);
		}

		static void DisplayMiniSkillName(Routine2 lazy, ISkillDef skill)
		{
			// The cell is looked up at run time, so the cut-in attaches to whatever GameObject
			// sits at the skill's location then.
			var cell = GameBoardView.Instance.GetCellByLocation (skill.Location);
			var cutin = SkillDisplayPresentation.CreateMiniSkillCutin (cell.gameObject, skill.Id);
			lazy.Add (cutin.Show ());
			// Added after Show, so the serial plays show, then after 0.5 seconds hides the cut-in
			// and destroys it.
			lazy.Add(Routine2.Then (0.5f, cutin.Hide (), Routine2.Func (cutin.Destroy)));
		}

		static IEnumerator SkillEffextText (PresentationVisitor visitor, ISkillDef skill)
        {
			// Opponent traps, auras and BUFF, PENETRATE and EXPAND_HP skills get no text here;
			// BuffDisplay and DispExpandedHP show the text for those types together with their
			// multiplier.
			return (skill.IsTrap && !visitor.IsPlayersTurn) || skill.IsAura || skill.Type == SkillType.BUFF || skill.Type == SkillType.PENETRATE || skill.Type == SkillType.EXPAND_HP
				? Routine2.Empty()
				: visitor.ATKDisp.ShowSkillEffectText (skill.Id, skill.Type, true);
		}

		public static IEnumerator BuffDisplay(PresentationVisitor visitor, ModelVisitor mVisitor, float bonus, ISkill skill)
		{
			return Routine2.Lazy (() => {
				var isDisplayMultiplyEffect = skill.Type == SkillType.PENETRATE || skill.Type == SkillType.BUFF;
				// The base is rounded before multiplying, and the multiplier is shown only when
				// the rounded result grows. Example: base 10 with bonus 1.04 gives
				// RoundToInt(10.4) = 10, so no multiplier; base 50 gives 52, so it shows.
				var intBaseATK = Mathf.RoundToInt (mVisitor.EnhancedATKInBackStage);
				var enalbleMultiple = isDisplayMultiplyEffect && intBaseATK < Mathf.RoundToInt (intBaseATK * bonus);
				var disp = visitor.ATKDisp;
                
				//HYP ダメージ表示が元に戻ってしまわないように、DisplayとMultipleはほとんど同時に行われる必要がある
				return Routine2.Serial(
					Routine2.Parallel( 
						visitor.ATKDisp.ShowSkillEffectText(skill.Id, skill.Type, enalbleMultiple),
						enalbleMultiple
						? disp.AddMultiple(ExpressionType.BONUS, bonus)
						: Routine2.Empty()
					).EndTime (.5f),
					disp.Calc ()
				);
			});
		}

		public static IEnumerator ExpandHP(PresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill)
		{
			return Routine2.Lazy (() => DispExpandedHP(visitor, mVisitor, skill));
		}

		static IEnumerator DispExpandedHP(PresentationVisitor visitor, ModelVisitor mVisitor, ISkill skill)
		{
			var disp = visitor.ATKDisp;
			var hpbar = ! mVisitor.IsPlayersTurn
				? EnemyUI.Instance.Hpbar
				: PlayerUI.Instance.Hpbar;

			// Requires skill.Method to be a ByTotalHP; its Value is the HP multiplier.
			var rate = (skill.Method as ByTotalHP).Value();

			//スキルが元のダメージを算出
			var recovery = mVisitor.EffectToValue [skill.UqId + skill.IsPrimary];
			// valueLess is recovery minus recovery/rate, so value ends up as recovery/rate
			// rounded. Example: recovery 300 and rate 1.5 give valueLess 100 and value 200.
			var valueLess =  recovery - (recovery / rate);
			var value = Mathf.RoundToInt (recovery - valueLess);

			var rect = GetDisplayableRange (visitor);
			// The display comes from a pool and is returned only in the last step, so it is not
			// reused while it is still animating.
			var hpDisp = BattleObjectPool.ATKDispPool.New ();
			hpDisp.Initialize (SkillType.EXPAND_HP, value, hpbar, false, rect);
			// The attack display hides while the HP display shows value × rate for 0.5 seconds.
			// Then, for 0.7 seconds, the bar expands by the added amount; with value 200 and rate
			// 1.5 that is RoundToInt(300) − 200 = 100.
			return Routine2.Serial (
				Routine2.Parallel (
					disp.Hide (),
					hpDisp.Show (),
					hpDisp.ShowSkillEffectText (skill.Id, skill.Type, true),
					hpDisp.AddMultiple (ExpressionType.BONUS, rate)
				).EndTime (.5f),
				Routine2.Parallel (
					hpDisp.Calc (),
					hpbar.ExpandTotalHP (Mathf.RoundToInt(value * rate) - value),
					Routine2.Func(()=>AudioManager.PlayAudioEvent ("sfx_btl028", false))
				).EndTime(.7f),
                hpDisp.Hide(),
				Routine2.Func (()=>BattleObjectPool.ATKDispPool.Return(hpDisp))
			);
		}

		public static IEnumerator AvoidAuras (ModelVisitor mVisitor, RoutingVisitor visitor)
		{
			// On the player's turn the avoiding skills sit on the enemy side, so the enemy UI is
			// searched; the cast gives both branches the common IBattleUI type.
			var battleUI = mVisitor.IsPlayersTurn ? EnemyUI.Instance : PlayerUI.Instance as IBattleUI;
			// Skills with no back-stage piece are dropped, and each remaining piece contributes
			// its EternalPrevent routine.
			var pieces =
				from s in mVisitor.InvokedAvoidSkills
				select battleUI.GetBackStagePieceBySkillUqId(s.UqId)
				into p
				where p != null
				select p.EternalPrevent();

			// The piece animations, status-icon removal and protection-effect removal all run side
			// by side; the side flag passed is the opposite of the player's turn.
			return Routine2.Parallel (
                Routine2.Parallel(pieces),
				RemoveStatusIcons(mVisitor.InvokedAvoidSkills),
				RemoveProtectionEffects(visitor, mVisitor, !mVisitor.IsPlayersTurn)
			);
		}

		/// <summary>
		/// コンボ演出
		/// </summary>
		/// <returns>The combo.</returns>
		/// <param name="combo">Combo.</param>
		public static IEnumerator Combo (PresentationVisitor visitor, ISkill combo, ModelVisitor mVisitor)
		{
			var board = GameBoardView.Instance; //盤面
			var location = combo.Location;       //場所
			var cell = board.GetCellByLocation(location);

			// The cell is resolved now, so the piece and character hidden after the 1.1-second
			// delay are the ones at the location when Combo is called.
			return Routine2.Parallel (
				ShowComboChara (visitor, location, board, mVisitor.Card.HasRichVoice),       //キャラクターを出現
				ShowComboSkill (visitor, combo, mVisitor),              //スキルの発動
				Routine2.Then (1.1f, HideComboChara (cell.Piece, cell.Chara))  //キャラクターのフェイドアウト
			);
		}

		static IEnumerator ShowComboChara (PresentationVisitor visitor, ILocation location, GameBoardView boardView, bool hasRichVoice)
		{
			// The references are captured now, but the positioning work runs lazily, so transforms
			// are read only when the routine starts.
			var front_chara = visitor.Chara;

			var cell = boardView.GetCellByLocation (location);
			var chara_combo = cell.Chara;  //演出用
			var piece_combo = cell.Piece;  //演出用

			return Routine2.Lazy (()=>ShowComboCharaInternal(visitor, location, boardView, front_chara, chara_combo, piece_combo, hasRichVoice));
		}

		static IEnumerator ShowComboCharaInternal(PresentationVisitor visitor, ILocation location, GameBoardView boardView, GameChara front_chara, GameChara chara_combo, GamePiece piece_combo, bool hasRichVoice)
		{
			front_chara.Transparent = 0.25f;
			//コンボ演出用のキャラクターをカメラズーム時の表示位置に変更
			boardView.AttachChara(location, chara_combo, SubstanceMode.CAMERAZOOM);

			// The line spans both characters: its centre is their midpoint raised to height 2.6,
			// and it faces from front to combo. Example: front at (0,0,0) and combo at (4,0,2)
			// give centre (2,2.6,1) and length about 4.47.
			var dist = Vector3.Distance(chara_combo.transform.position, front_chara.transform.position);
			var centerPos = (chara_combo.transform.position - front_chara.transform.position) * 0.5f + front_chara.transform.position;
			centerPos.y = 2.6f;
			var dir = Quaternion.LookRotation(chara_combo.transform.position - front_chara.transform.position);

			return Routine2.Parallel(
				front_chara.Line(chara_combo.transform, centerPos, dir, dist, visitor.IsPlayersTurn),   //見えない糸が手前にはる
				Routine2.Func(()=>
				{
                    CountUpComboCount(visitor);
				}),
				Routine2.Func(()=>
				{
					// The combo voice depends on the combo piece's own rich-voice flag and voice
					// ID.
					if (piece_combo.HasRichVoice)
					{
						AudioUtils.PlayBattleVoice(piece_combo.VoiceId, "combo");
					}
				}),
				(visitor.IsPlayersTurn && BattleAnimationScheduler.WithRichEffect ? CameraWork.Instance.Combo(front_chara.transform.position, chara_combo.transform.position) : Routine2.Empty()),
				Routine2.Lazy(chara_combo.Show)       //コンボ演出用のキャラクターのフェードイン
			);
		}

        /// <summary>
        /// Setting HasComboVoice makes later PlaySkillVoice calls skip the skill voice. The count
        /// is incremented before use, so starting from 0 the first combo plays the sound for count
        /// 1.
        /// </summary>
        private static void CountUpComboCount(PresentationVisitor visitor)
        {
            visitor.HasComboVoice = true;
            var count = ++visitor.ComboCount; //コンボ数(コンボスキルを発動したマスからのコンボ数)
            AudioManager.PlayAudioEvent(SE.GetComboSE(count), false);
        }

        static IEnumerator ShowComboSkill (PresentationVisitor visitor, ISkill skill, ModelVisitor mVisitor)
		{
			var skillDef = skill.SkillDef;
            var card = mVisitor.Board.GetCellByLocation(skillDef.Location).Card;
            // If the skill's cell holds no card, the voice ID is null.
            var voiceId = card != null ? card.CharacterVoice : null;
			return Routine2.Parallel (
				SkillFXTask_Appear(mVisitor.Battle.BattleID, skillDef, skillDef.Location, visitor.IsPlayersTurn),
				SkillCutin (skillDef, skillDef.Id, voiceId, mVisitor, visitor),
				SkillEffextText (visitor, skillDef)
			);
		}

		static IEnumerator HideComboChara(GamePiece piece, GameChara chara_combo)
		{
			return Routine2.Parallel (
				piece.BackCharaThumb(SubstanceMode.CAMERAZOOM),
				Routine2.Lazy(()=>chara_combo.Hide(false))           //コンボ演出用のキャラクターのフェードアウト
			);
		}

		/// <summary>
		/// Reverts camera zoom.
		/// </summary>
		/// <returns>The cam zoom.</returns>
		/// <param name="visitor">Visitor.</param>
		public static IEnumerator RevertCamZoom (PresentationVisitor visitor, ISkill invokedAt4C)
		{
			// fadeTasks starts empty and is filled by the Func beside it in the same Parallel. It
			// fades the attack display from its current alpha up to 1 over 0.4 seconds, and only
			// if it was partly hidden.
			var fadeTasks = Routine2.Parallel ();
			// A non-null skill makes the piece revert with CLOSEUP mode; otherwise NONE is used.
			var revertsPiece = invokedAt4C != null;
			return Routine2.Serial(
				//キャラクター
				Routine2.Parallel (
					CameraWork.Instance.IsZoom ? CamRevertTask () : Routine2.Empty (),                //見ているキャラクターが元の大きさに戻る
					RevertCharaSubstantial (visitor.Piece, visitor.Chara, revertsPiece ? SubstanceMode.CLOSEUP : SubstanceMode.NONE, false),
					Routine2.Func(()=>
					{
						var disp = visitor.ATKDisp;
						//隠れた分表示する
						if(disp.alpha < 1.0f)
						{
							fadeTasks.Add( Tween.Create(disp.alpha, 1.0f, .4f, 0f, Easing.easeInOutExpo)
								.OnStart(()=>disp.visible=true)
								.OnUpdate(v=>disp.alpha=(float)v)
								.ToRoutine()
							);
						}
					}),
					fadeTasks,
					visitor.AvoidTask_Trap	//HYP ATKDisplay非表示の件、設置者が一緒に写っている可能性がある
				),
				//ピース (後でReleaseCellFocusTaskを実行する前に抜くとピースに触れなくなる)
				Routine2.Parallel (visitor.EmphasizedPieces.Select (p=>p.HideFrare()))
			);
		}
		static IEnumerator CamRevertTask()
		{
			return Routine2.Serial (
				CameraWork.Instance.Revert(),
				Routine2.Func (()=>
				{
                    // After the camera has reverted, every object tagged as a board particle is
                    // moved to layer 15.
                    var prs = GameObject.FindGameObjectsWithTag(Tags.BOARD_PARTICLE.ToString());
                    foreach (var pr in prs)
                    {
                        UnityUtils.SetLayer(pr, 15);
                    }
				})
			);
		}

		static IEnumerator RevertCharaSubstantial (GamePiece piece, GameChara chara, SubstanceMode mode, bool disableAfterCharaHidding = false)
		{
			// The character is hidden lazily, so its state is read only when this step runs.
			return Routine2.Parallel (
				piece.BackCharaThumb(mode), 								//見えていないキャラクターが本当の大きさに戻る
				Routine2.Lazy(() => chara.Hide (disableAfterCharaHidding))  //見ているキャラクターが消える
			);
		}

		public static IEnumerator AvoidComboSkill (ModelVisitor mVisitor, PresentationVisitor pVisitor, ISkill avoid)
		{
			// A missing cell yields an empty routine, and the error has already been logged.
			// Otherwise the effect is only queued on AvoidTask, and EternalPrevent is called when
			// the Func runs.
			var targetCell = GetCellWithAvoidedSkill (mVisitor, avoid);	//確実に対象が来る時のみに使用する
			return targetCell == null
				? Routine2.Empty()
				: Routine2.Func(() => pVisitor.AvoidTask.Add(
					AvoidEffect(targetCell.Piece.Body, targetCell.Piece.EternalPrevent(), mVisitor.TurnRegion)
			));
		}
		public static IEnumerator AvoidPoisonSkill(ModelVisitor mVisitor, PresentationVisitor pVisitor, ISkill avoid)
		{
			// Once the effect starts, this variant removes the board particle and clock view at
			// the cell after the delay and also removes the status icons.
			var targetCell = GetCellWithAvoidedSkill (mVisitor, avoid);	//確実に対象が来る時のみに使用する
			return targetCell == null
				? Routine2.Empty()
				: Routine2.Func(() => pVisitor.AvoidTask.Add(
					Routine2.Parallel(
						AvoidEffect(targetCell.Piece.Body,
						Routine2.Func(() => {
                            ParticleManager.Instance.DestroyBoardParticle(
								new Models.Location(targetCell.Col, targetCell.Row));
							targetCell.DestroyClockView();
						}),
						mVisitor.TurnRegion),
						RemoveStatusIcons(avoid)
					)
			));
		}
		public static IEnumerator AvoidTrap(ModelVisitor mVisitor, PresentationVisitor pVisitor, ISkill avoid)
		{
			var targetCell = GetCellWithAvoidedSkill (mVisitor, avoid);	//確実に対象が来る時のみに使用する
            // This variant queues on AvoidTask_Trap, which RevertCamZoom runs.
            return targetCell == null
				? Routine2.Empty()
				: Routine2.Func(() => pVisitor.AvoidTask_Trap.Add(
					Routine2.Parallel(
						AvoidEffect(targetCell.Piece.Body,
						Routine2.Func(() => {
                            ParticleManager.Instance.DestroyBoardParticle(
								new Models.Location(targetCell.Col, targetCell.Row));
							// The trap status is cleared only when the trap's cell is not among
							// this turn's flips.
							if(!mVisitor.FLines.Flips.Any(cell => cell.Location.Equals(avoid.Location)))
							{
								targetCell.Piece.SetTrapStatus(false, true);
								targetCell.Piece.SyncAtlasToThumb();
							}
						}),
						mVisitor.TurnRegion),
						RemoveStatusIcons(avoid)
					)
			));
		}

		static GameBoardCellView GetCellWithAvoidedSkill(ModelVisitor mVisitor, ISkill avoid)
		{
			// Only filled cells are searched; the first one whose location matches the skill's
			// location is used.
			var targetModel = mVisitor.Board.FilledCells.FirstOrDefault(cell => cell.Location.Equals(avoid.Location));
			if (targetModel == null) {
				Debug.LogError (string.Format("there's no cell which has skill {0}.", avoid));
				return null;
			}
			var view = GameBoardView.Instance;
			return view.GetCellByLocation (targetModel.Location);
		}

		static IEnumerator AvoidEffect (GameObject piece, IEnumerator specificAction, Region turnRegion)
		{
			// The avoid effect and sound fire at once, and the specific action follows 0.6 seconds
			// later.
			return Routine2.Parallel(
				Routine2.Func(() =>
				              {
					AvoidEffectInternal(piece, turnRegion);
			}),
				Routine2.Then(.6f, specificAction)
			);
		}

		static void AvoidEffectInternal (GameObject piece, Region turnRegion)
		{

			var effect = ResourceLoader.Instantiate<GameObject>(BattleEmbededResource.AvoidFX);
			effect.transform.parent = piece.transform;
			// The effect is offset −0.3 on local y for a BLACK turn and +0.3 otherwise, rotated 45
			// degrees about z, and destroyed after 2.5 seconds.
			effect.transform.localPosition = new Vector3(0, turnRegion == Region.BLACK ? -.3f : .3f, 0);
			effect.transform.localScale = Vector3.one;
			effect.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 45));
			GameObject.Destroy(effect, 2.5f);
			AudioManager.PlayAudioEvent("sfx_btl038", false);
		}
    }
}
