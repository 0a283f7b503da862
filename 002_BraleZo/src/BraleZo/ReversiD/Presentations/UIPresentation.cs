/*
 * Slides the player and enemy battle UIs by animating each one's Slide value: SlideIn targets 0,
 * SlideOut targets 1, or 2 when totallyGone, and Reset puts both straight back to 0. SlideIn and
 * SlideOut choose which UIs move from the PlayerType and run the two tweens side by side through
 * CreateTween.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Presentations
{
    /// <summary>
    /// UI のスライド演出
    /// </summary>
    public static class UIPresentation
    {
        /// <summary>
        /// UIの状態をリセット
        /// </summary>
        public static void Reset()
        {
            // Each side is handled only if its singleton exists, so a missing side is simply
            // skipped.
            if (PlayerUI.Instance != null)
            {
                PlayerUI.Instance.Slide = 0f;
                PlayerUI.Instance.Reset();
            }
            if (EnemyUI.Instance != null)
            {
                EnemyUI.Instance.Slide = 0f;
                EnemyUI.Instance.Reset();
            }
        }
        
        private static IEnumerator CreateTween(float to, IBattleUI target)
        {
            if (target == null)                     return Routine2.Empty();
            // Skips the tween when Slide already equals the target by IsEqualsFloat, e.g. SlideIn
            // on a UI already at 0 yields an empty routine.
            if (ReversidUtils.IsEqualsFloat(target.Slide, to)) return Routine2.Empty();

            return Tween.Create(target.Slide, to, 0.5f, 0f, Easing.easeOutExpo)
                .OnUpdate(v => {
                    // Each tween step writes the interpolated value back into Slide.
                    target.Slide = v;
                })
                .ToRoutine();
        }

        /// <summary>
        /// スライドアウト
        /// </summary>
        /// <param name="type">どちらの UI に適用するか</param>
        /// <param name="totallyGone">完全に画面外に退避するか</param>
        public static IEnumerator SlideOut(PlayerType type, bool totallyGone)
        {
            // SlideOut itself builds no tween; the lambda runs only when Routine2.Lazy invokes it,
            // and only then are the Instance singletons and their current Slide read.
            return Routine2.Lazy(() => {
                // e.g. totallyGone true targets 2, false targets 1.
                var p = (totallyGone) ? 2f : 1f;

                var tween1 = (type == PlayerType.PLAYER_AND_OPPONENT || type == PlayerType.PLAYER)
                    ? CreateTween(p, PlayerUI.Instance)
                    : Routine2.Empty();
                // A UI not chosen by type gets an empty routine, so Parallel still receives two
                // routines.
                var tween2 = (type == PlayerType.PLAYER_AND_OPPONENT || type == PlayerType.OPPONENT)
                    ? CreateTween(p, EnemyUI.Instance)
                    : Routine2.Empty();

                return Routine2.Parallel(tween1, tween2);
            });
        }

        /// <summary>
        /// スライドイン
        /// </summary>
        /// <param name="type">どちらの UI を表示するか</param>
        public static IEnumerator SlideIn(PlayerType type)
        {
            return Routine2.Lazy(() => {
                var tween1 = (type == PlayerType.PLAYER_AND_OPPONENT || type == PlayerType.PLAYER)
                    ? CreateTween(0f, PlayerUI.Instance)
                    : Routine2.Empty();
                var tween2 = (type == PlayerType.PLAYER_AND_OPPONENT || type == PlayerType.OPPONENT)
                    ? CreateTween(0f, EnemyUI.Instance)
                    : Routine2.Empty();
                return Routine2.Parallel(tween1, tween2);
            });
        }
    }
}
