/*
 * Calls the OnUpdate delegate about thirty times a second from a coroutine that Start launches,
 * for as long as the component exists.
 */
using System;
using System.Collections;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Views
{
    /// <summary>
    /// FlashのTimerに代わりOnEnterFrameとして処理を走らせる
    /// </summary>
    public class Loop : MonoBehaviour
    {
        private float frame = 30;
        private void Start()
        {
            StartCoroutine("LoopAction");
        }

        /// <summary>
        /// 毎フレーム処理を走らせる
        /// </summary>
        private IEnumerator LoopAction()
        {
            while (true)
            {
                // frame is a float, so 1 / frame is floating-point division: 1 / 30 gives a wait
                // of about 0.033 seconds.
                yield return new WaitForSeconds(1 / frame);
                if (OnUpdate != null)
                    OnUpdate();
            }
        }

        public void Dispose()
        {
            // Destroying this component also stops the coroutine, because Unity halts a
            // MonoBehaviour's coroutines when it is destroyed.
            UnityEngine.Object.Destroy(this);
        }

        public Action OnUpdate;
    }
}
