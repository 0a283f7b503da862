/*
 * Manages a single shared loading indicator through one static slot, where a non-null slot means
 * an indicator is in use. Appear starts a coroutine that fills the slot and shows the indicator
 * after an optional delay. AppearBlack fills the slot and shows it immediately. Both do nothing
 * while the slot is occupied. Disappear hides the indicator and empties the slot, so the next call
 * loads a fresh one from IndicaterLoader.
 */
using System.Collections;
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
    public class NativeIndicatorUtils
    {
        private static IIndicator indicator;

        /// <summary>
        /// 使用中かどうか.
        /// </summary>
        public static bool IsAnimating
        {
            get
            {
                return indicator != null && indicator.IsAnimating;
            }
        }

        /// <summary>
        /// 指定したディレイの後にインジケータアニメーション.
        /// </summary>
        public static void Appear(float delay = 0)
        {
            UnityUtils.StartCoroutine(AppearWithDelay(delay));
        }

        private static IEnumerator AppearWithDelay(float delay)
        {
            if (indicator != null)
            {
                yield break;
            }

            // The slot is filled before the delay, so other calls made during the wait are
            // ignored.
            indicator = IndicaterLoader.Load();
            
            // Unity側でディレイをかける
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }
            
            // If Disappear ran during the delay, the slot is null again and the indicator is never
            // shown.
            if (indicator != null)
            {
                indicator.Appear();
            }
        }

        /// <summary>
        /// 黒背景にインジケータアニメーション.
        /// </summary>
        public static void AppearBlack()
        {
            if (indicator != null)
            {
                return;
            }

            try
            {
                indicator = IndicaterLoader.Load();
                if (indicator != null)
                {
                    indicator.AppearBlack();
                }
            }
            catch (UnityException e)
            {
                // Only UnityException is caught and logged; the slot may stay filled after the
                // failure.
                Debug.LogError(e.Message);
            }
        }

        /// <summary>
        /// インジケータアニメーション消去.
        /// </summary>
        public static void Disappear()
        {
            if (indicator != null)
            {
                indicator.Disappear();
                indicator = null;
            }
        }
    }
}
