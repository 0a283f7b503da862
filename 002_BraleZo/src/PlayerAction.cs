/*
 * Plays the player's battle UI reactions by following a guide movie clip. Frame by frame, it
 * copies the transforms of named child clips onto the back-stage pieces, HP bar and background
 * while the guide steps through a labelled animation. State is static, so Initialize must run
 * before the other calls. Only one sync animation is kept: starting a new one stops the previous
 * one. Damage and HP ratios are mapped to actions and blink levels, and effects play alongside the
 * sync.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.swf;
using UnityEngine;
using pumpkin.display;

public static class PlayerAction {
	private static PlayerUI playerUI;
	private static MovieClip guideMC;
	private static MovieClip bgActionMC;
	private static MovieClip hpActionMC;
	private static bool IsInitialize;
	private static MovieClip pieceActionMC;
	private static ColorSync colorSync;

	public static void Initialize(PlayerUI player, MovieClip guide) {
		playerUI  = player;
		guideMC   = guide;
		guideMC.name = "playerActionGuide";
		// Mouse input is turned off so the guide clip does not catch clicks meant for the UI
		// beneath it.
		guideMC.mouseEnabled = guideMC.mouseChildrenEnabled = false;
		pieceActionMC = guideMC.getChildByName< MovieClip >("piece0");
		bgActionMC = guideMC.getChildByName< MovieClip >("bgActionMC");
		hpActionMC = guideMC.getChildByName< MovieClip >("hpActionMC");
		colorSync = new ColorSync(
			guideMC.getChildByName< MovieClip >("ctfm_r"),
			guideMC.getChildByName< MovieClip >("ctfm_g"),
			guideMC.getChildByName< MovieClip >("ctfm_b"),
			null);
		// Resets the cached blink level so the next BlinkByHPPer call is not skipped; needs
		// playerUI already set.
		StopBlinkBS();
		IsInitialize = true;
	}

	public static void Destroy() {
		playerUI = null;
		StopMc(guideMC);
		guideMC = null;
		StopMc(bgActionMC);
		bgActionMC = null;
		StopMc(hpActionMC);
		hpActionMC = null;
		StopMc(pieceActionMC);
		pieceActionMC = null;
		colorSync = null;
		StopSync();
	}

	static void StopMc(MovieClip mc) {
		if(mc == null)
			return;

		mc.stop();
	}

	// アクションに合わせてバトルUIを動かす
	public static IEnumerator DoExec(BattleUIAction actionState)
	{
		if (!IsInitialize) {
			Debug.LogWarning("UIPresentation must be initialized.");
			return Routine.Empty();
		}
		// All back-stage pieces follow the guide here, whereas DoExecForBuff moves only the pieces
		// named by its bonus keys.
		var pieces = playerUI.BackStagePieces.Cast<DisplayObject>().ToList();
		return Routine.Parallel(
			Sync(actionState, pieces),
			ShowEffect(actionState));
	}

	public static IEnumerator DoExecForBuff(BattleUIAction actionState, Dictionary<BackStageStatusDisplay, float> bonus, ExpressionType exprType) {
		if (!IsInitialize) {
			Debug.LogWarning("UIPresentation must be initialized.");
			return Routine.Empty();
		}
		var statuses   = bonus.Keys.ToList();
		// Each bonus key's UqID is looked up to find the piece it belongs to.
		var pieces     = statuses.Select(status => playerUI.GetBackStagePieceByUqID(status.UqID) as BackStagePiece).Cast<DisplayObject>().ToList();
		var task       = Routine.Parallel(
			Sync(actionState, pieces)
		);

		// Frame labels are the action name in lower case, so DAMAGE_HEAVY becomes "damage_heavy".
		var frameLabel = actionState.ToString().ToLower();
		statuses.ForEach(status => task.Add(playerUI.ShowEffectQuarter(frameLabel, status)));

		return task;
	}

	public static IEnumerator DoExecForDeBuff(BattleUIAction actionState, Dictionary<BackStageStatusDisplay, float> bonus, ExpressionType exprType) {
		return DoExecForBuff(actionState, bonus, exprType);
	}

	public static IEnumerator DO_DMG_Action(float per) {
		// Example: per = 0.2 is not above 0.3 but is above 0.15, so DAMAGE_NORMAL plays; exactly
		// 0.3 also gives DAMAGE_NORMAL.
		if(per > .3f) return DoExec(BattleUIAction.DAMAGE_HEAVY);
		if(per > .15f) return DoExec(BattleUIAction.DAMAGE_NORMAL);
		else return DoExec(BattleUIAction.DAMAGE_WEAK);
	}

	static BattleUIAction blinkStatus = BattleUIAction.NONE;
	public static IEnumerator BlinkByHPPer(float per) {
		if(playerUI == null) return Routine2.Empty();
		// Example: 0.4 gives HP50, 0.1 gives HP25, and 0.5 or more gives NONE.
		var newStatus = per < .25f ? (BattleUIAction.HP25) : (per < .5f ? BattleUIAction.HP50 : BattleUIAction.NONE);
		// An unchanged level returns an empty routine so the running blink is not restarted on
		// every hit.
		if(newStatus == blinkStatus) return Routine.Empty();
		blinkStatus = newStatus;

		return playerUI.StartBlinkBS(newStatus);
	}

	public static void StopBlinkBS() {
		blinkStatus = BattleUIAction.NONE;
		playerUI.StopBlinkBS();
	}

	// ――― 同期 ―――
	// 同期処理タスクを保持
	static Routine2 SyncTask;

	/// <summary>
	/// 同期処理任せる
	/// <para/>
	/// 以前の同期処理は破棄
	/// </summary>
	static Routine2 Sync(BattleUIAction actionState, List<DisplayObject> pieces)
	{
		// The old task is captured before reassignment so the new serial task can stop it first.
		var prevTask = SyncTask;
		SyncTask = Routine2.Serial(
			prevTask == null ? Routine2.Empty() : Routine2.Func(() => { prevTask.Stop(); }),
			Routine2.FromEnumerator(_Sync(actionState, pieces)));
		return SyncTask;
	}

	/// <summary>
	/// 同期処理を止める
	/// </summary>
	static void StopSync() {
		if(SyncTask != null) SyncTask.Stop();
	}

	/// <summary>
	/// 同期処理の本体
	/// アクションと同じ分だけ、バトルUIを変形させる
	/// 終了の手続き
	/// </summary>
	static IEnumerator _Sync(BattleUIAction actionState, List<DisplayObject> pieces) {
		var frameLabel = actionState.ToString().ToLower();
		guideMC.gotoAndStop(frameLabel);
		// Each pass copies the guide's current values, then advances the guide one frame. The loop
		// ends once the guide reports frame 1, and the final call applies that frame's values.
		while(guideMC.currentFrame != 1) {
			_SyncDisp(pieces, guideMC.currentFrame + 1);
			yield return null;
		}
		_SyncDisp(pieces, 1);
	}

	/// <summary>
	/// 同期処理の内部
	/// フレームのcurrentに合わせて、バトルUIを変形させる
	/// </summary>
	static void _SyncDisp(List<DisplayObject> pieces, int frm) {
		// Each piece is cast to BackStagePiece. All pieces get the same offset, scale and alpha
		// from pieceActionMC.
		pieces.ForEach(piece => {
			((BackStagePiece) piece).Translate(pieceActionMC.x, pieceActionMC.y);
			piece.scaleX = pieceActionMC.scaleX;
			piece.scaleY = pieceActionMC.scaleY;
			piece.alpha  = pieceActionMC.alpha;
			colorSync.Sync(piece);
		});
		playerUI.Hpbar.Translate(hpActionMC.x, hpActionMC.y);
		playerUI.TranslateBG(bgActionMC.x, bgActionMC.y);
		guideMC.gotoAndStop(frm);
	}

	static IEnumerator ShowEffect(BattleUIAction actionState) {
		var label = actionState.ToString().ToLower();
		return Routine2.Parallel(
			playerUI.ShowEffect(label),
			actionState == BattleUIAction.DAMAGE_HEAVY ? playerUI.StartBlinkBS(actionState) : Routine2.Empty()
			);
	}
}
