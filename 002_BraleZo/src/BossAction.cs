/*
 * Plays boss reactions in the battle UI by stepping a timeline clip one frame at a time and
 * copying its animated child transforms onto the enemy display. Initialize must run first. It
 * stores the enemy UI and the guide clip, looks up the action, background, HP and colour-channel
 * children, and hides the guide. DoExec then runs three routines in parallel: the frame sync, an
 * overlay effect, and a death transform that runs only for DIE. Only one sync runs at a time,
 * because each new one stops the previous one. HP-based blinking is tracked separately in
 * blinkStatus, so repeated calls within the same HP band do nothing.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

public static class BossAction
{
	private static EnemyUI enemyUI;
	private static MovieClip guideMC;
	private static MovieClip actionMC;
	private static MovieClip bgActionMC;
	private static MovieClip hpActionMC;
	private static bool IsInitialize;
	private static BattleUIAction blinkStatus = BattleUIAction.NONE;
	private static ColorSync colorSync;
	private static Routine2 SyncTask;

	public static void Initialize(EnemyUI enemy, MovieClip guide)
	{
		enemyUI = enemy;
		guideMC = guide;

		(guideMC as DisplayObject).name = "bossActionGuide";
		guideMC.mouseEnabled = guideMC.mouseChildrenEnabled = false;

		guideMC.AddToDisplayList(false, Layer.CONTENT);

		actionMC = (guideMC as DisplayObject).getChildByName<MovieClip>("actionMC");
		bgActionMC = (guideMC as DisplayObject).getChildByName<MovieClip>("bgActionMC");
		hpActionMC = (guideMC as DisplayObject).getChildByName<MovieClip>("hpActionMC");

		colorSync = new ColorSync((guideMC as DisplayObject).getChildByName<MovieClip>("ctfm_r"),
                                  (guideMC as DisplayObject).getChildByName<MovieClip>("ctfm_g"),
                                  (guideMC as DisplayObject).getChildByName<MovieClip>("ctfm_b"), actionMC);

		// Stopping and hiding leaves the guide idle until _Sync jumps it to an action label.
		guideMC.stop();
		(guideMC as DisplayObject).visible = false;

		// Clears any blink on the enemy; enemyUI is dereferenced directly here, so it must already
		// be set.
		StopBlinkBS();
		IsInitialize = true;

	}

	public static void Destroy()
	{
		enemyUI = null;
		StopMc(guideMC);
		guideMC = null;
		StopMc(actionMC);
		actionMC = null;
		StopMc(bgActionMC);
		bgActionMC = null;
		StopMc(hpActionMC);
		hpActionMC = null;
		colorSync = null;
		StopSync();
	}


	private static void StopMc(MovieClip mc)
    {
		if (mc == null)
		{
			return;
		}
		mc.stop();
    }


	public static IEnumerator DO_DMG_Action(float per)
	{
		// The thresholds are exclusive: 0.4 gives DAMAGE_HEAVY, 0.2 gives DAMAGE_NORMAL, and
		// exactly 0.15 falls through to DAMAGE_WEAK.
		if (per > 0.3f)
		{
			return DoExec(BattleUIAction.DAMAGE_HEAVY);
		}
		else if (per > 0.15f)
		{
			return DoExec(BattleUIAction.DAMAGE_NORMAL);
		}
		else
		{
			return DoExec(BattleUIAction.DAMAGE_WEAK);
		}
	}


	public static IEnumerator DoExec(BattleUIAction enemyAction)
	{
		if (!IsInitialize)
		{
			Debug.LogWarning("UIPresentation must be initialized.");
			return Routine2.Empty();
		}

		if (enemyAction == BattleUIAction.NONE)
		{
			return Routine2.Empty();
		}

		return Routine2.Parallel(Sync(enemyAction), OverlayEffect(enemyAction), ColorTransform(enemyAction));
	}

	public static IEnumerator BlinkByHPPer(float per)
	{
		if (enemyUI == null)
		{
			return Routine2.Empty();
		}

		// Below 0.25 gives HP25, below 0.5 gives HP50, and otherwise NONE. For example,
		// 0.3 blinks at HP50.
		BattleUIAction action = ((!(per < 0.25f)) ? ((!(per < 0.5f)) ? BattleUIAction.NONE : BattleUIAction.HP50) : BattleUIAction.HP25);

		// Only a change of band restarts the blink: 0.4 and then 0.3 starts HP50 once, and a
		// following 0.35 returns an empty routine.
		if (action == blinkStatus)
		{
			return Routine2.Empty();
		}

		blinkStatus = action;

		return enemyUI.StartBlinkBS(action);
	}

	public static void StopBlinkBS()
	{
		blinkStatus = BattleUIAction.NONE;
		enemyUI.StopBlinkBS();
	}

	private static Routine2 Sync(BattleUIAction enemyAction)
	{
		Routine2 prevTask = SyncTask;

		// When the new task starts, it first stops the previous one, so overlapping actions don't
		// both drive the boss.
		SyncTask = Routine2.Serial(
			(prevTask == null) ? Routine2.Empty() : Routine2.Func(delegate(){ prevTask.Stop(); }),
			Routine2.FromEnumerator(_Sync(enemyAction))
		);
		return SyncTask;
	}

	private static void StopSync()
	{
		if (SyncTask != null)
		{
			SyncTask.Stop();
		}
	}

	private static IEnumerator _Sync(BattleUIAction enemyAction)
	{
		(guideMC as DisplayObject).visible = true;

		// Frame labels are the lowercased enum names, so DAMAGE_HEAVY jumps to "damage_heavy".
		String frameLabel = enemyAction.ToString().ToLower();
		guideMC.gotoAndStop(frameLabel);

		enemyUI.Initialize();

		// Each pass copies the animated children onto the enemy UI, waits a frame and advances one
		// frame, ending once the guide reports frame 1.
		while (guideMC.currentFrame != 1)
		{
			enemyUI.BossScale = new Vector2((actionMC as DisplayObject).scaleX, (actionMC as DisplayObject).scaleY);
			enemyUI.BossPosition = new Vector2((actionMC as DisplayObject).x, (actionMC as DisplayObject).y);
			colorSync.Sync(enemyUI.Boss);

			enemyUI.DrawRect();

			enemyUI.Hpbar.Translate((hpActionMC as DisplayObject).x, (hpActionMC as DisplayObject).y);
			enemyUI.Position = new Vector2((bgActionMC as DisplayObject).x, (bgActionMC as DisplayObject).y);

			yield return null;
			guideMC.gotoAndStop(guideMC.currentFrame + 1);
		}

		// After DIE the enemy is left in its final pose instead of being reset.
		if (enemyAction != BattleUIAction.DIE)
		{
			enemyUI.Initialize();
		}
		yield return null;

		(guideMC as DisplayObject).visible = false;

		SyncTask = null;
	}

	private static IEnumerator OverlayEffect(BattleUIAction enemyAction)
	{
		String effect = enemyAction.ToString().ToLower();

		return Routine2.Parallel(enemyUI.ShowEffect(effect),
								(enemyAction == BattleUIAction.DAMAGE_HEAVY) ? enemyUI.StartBlinkBS(enemyAction) : Routine2.Empty());
	}

	private static IEnumerator ColorTransform(BattleUIAction enemyAction)
	{
		return enemyAction == BattleUIAction.DIE 
				? enemyUI.Die() 
				: Routine2.Empty();
	}
}
