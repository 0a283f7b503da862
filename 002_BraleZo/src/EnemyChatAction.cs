/*
 * Initialize stores the chat view and hands the enemy and guide to BossAction. DoExec then runs
 * the boss action and the chat display side by side as one coroutine.
 */
using System.Collections;

using UnityEngine;

using pumpkin.display;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Battles.Views;

public class EnemyChatAction : DisplayObjectContainer {

	private static ChatView chatUI;
	private static bool IsInitialize = false;

	public static void Initialize (ChatView chat, EnemyUI enemy, pumpkin.display.MovieClip guide)
	{
		BossAction.Initialize(enemy, guide);
		chatUI = chat;
		IsInitialize = true;
	}

	public static IEnumerator DoExec(string chatActionType, BattleUIAction action)
	{
		// Before Initialize runs, chatUI is unset, so an empty routine is returned instead.
		if (!IsInitialize)
		{
			Debug.LogWarning("UIPresentation must be initialized.");
			return Routine.Empty();
		}

		return Routine.Parallel(
			BossAction.DoExec(action),
			chatUI.Show(chatActionType));
	}
}
