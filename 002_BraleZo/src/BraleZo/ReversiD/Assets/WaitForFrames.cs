/*
 * Each keepWaiting read decrements the counter. A frameCount of 2 therefore returns true twice and
 * then false.
 */
using UnityEngine;
using UnityEngine.Events;

namespace BraleZo.ReversiD.Assets
{
    /// <summary>
    /// ウェイト用.
    /// </summary>
    public class WaitForFrames : CustomYieldInstruction
    {
        private float m_FrameCount;

        public WaitForFrames(int frameCount)
        {
            m_FrameCount = frameCount;
        }


        public override bool keepWaiting { get { return m_FrameCount-- > 0f; } }
    }
}
