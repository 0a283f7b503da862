/*
 * Slides the player and enemy battle UI panels between their on-screen and off-screen positions
 * with tweened routines. A Slide of 0 is in place, 1 is slid out and 2 is totally gone. SlideIn
 * and SlideOut choose which panels move by PlayerType and run both tweens together through
 * CreateTween.
 */
using UnityEngine;
using System.Collections;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;

using BraleZo.ReversiD.Battles.Models;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

namespace BraleZo.ReversiD.Battles.Presentations
{
	public static class UIPresentation
	{
		/// <summary>
		/// Snaps each existing panel back to Slide 0 without a tween and then resets it.
		/// </summary>
		public static void Reset()
		{
			if (PlayerUI.Instance != null)
			{
				PlayerUI.Instance.Slide = 0.0f;
				PlayerUI.Instance.Reset();
			}

			if (EnemyUI.Instance != null)
			{
				EnemyUI.Instance.Slide = 0.0f;
				EnemyUI.Instance.Reset();
			}
		}

		static IEnumerator CreateTween(float to, IBattleUI target)
		{
			if (target == null)
			{
				return Routine2.Empty();
			}
			// A panel already at the target gets no tween; otherwise it eases from its current
			// value over 0.5 s and writes each step back to Slide.
			if (ReversidUtils.IsEqualsFloat(target.Slide, to))
			{
				return Routine2.Empty();
			}

			return
				Tween.Create(target.Slide, to, 0.5f, 0, Easing.easeOutExpo)
					.OnUpdate(v => { target.Slide = v; })
					.ToRoutine();
		}

		public static IEnumerator SlideOut(PlayerType type, bool totallyGone)
		{
			// The panel instances and their current Slide values are read only when Routine2.Lazy
			// calls this lambda, not when SlideOut is called.
			return Routine2.Lazy(() =>
			{
				var targetPos = totallyGone ? 2.0f : 1.0f;
				var player =
					type == PlayerType.PLAYER_AND_OPPONENT || type == PlayerType.PLAYER
					? CreateTween(targetPos, PlayerUI.Instance)
					: Routine2.Empty();
				var enemy =
					type == PlayerType.PLAYER_AND_OPPONENT || type == PlayerType.OPPONENT
					? CreateTween(targetPos, EnemyUI.Instance)
					: Routine2.Empty();

				// PLAYER_AND_OPPONENT moves both panels, PLAYER or OPPONENT moves one, and any
				// other type moves neither.
				return Routine2.Parallel(player, enemy);
			});
		}

		public static IEnumerator SlideIn(PlayerType type)
		{
			return Routine2.Lazy(() =>
			{
				var player =
					type == PlayerType.PLAYER_AND_OPPONENT || type == PlayerType.PLAYER
					? CreateTween(0, PlayerUI.Instance)
					: Routine2.Empty();
				var enemy =
					type == PlayerType.PLAYER_AND_OPPONENT || type == PlayerType.OPPONENT
					? CreateTween(0, EnemyUI.Instance)
					: Routine2.Empty();

				return Routine2.Parallel(player, enemy);
			});
		}


	}
}
