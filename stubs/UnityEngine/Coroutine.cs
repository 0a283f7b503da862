// Stands in for Unity (Coroutine and the yield instructions): the engine can't be had here.
// The stand-in's frame loop (FrameLoop) resumes each coroutine as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The frame loop drives each Coroutine: Step runs its routine to the next yield and records in
    /// mWait what it waits for, Ready is asked during the frame and at its end whether that wait is
    /// over, and Finish ends the coroutine and at once steps every coroutine that yielded it. A
    /// yielded WaitForFixedUpdate falls through to a plain one-frame wait here, unlike Unity, which
    /// resumes the coroutine after the next physics step.
    /// </summary>
    public class YieldInstruction
    {
        // True while a coroutine that yields this must wait; polled once a frame.
        internal virtual bool KeepWaiting
        {
            get { return false; }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour mOwner;
        internal readonly IEnumerator mRoutine;
        internal readonly string mMethodName;
        internal bool mDone;
        internal readonly List<Coroutine> mWaiters = new List<Coroutine>();

        internal enum Wait { Frame, Seconds, EndOfFrame, Coroutine, Poll }
        internal Wait mWait;
        internal int mResumeFrame;
        internal float mResumeTime;
        internal YieldInstruction mPoll;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            mOwner = owner;
            mRoutine = routine;
            mMethodName = methodName;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (mDone)
            {
                return false;
            }
            switch (mWait)
            {
                case Wait.Frame:
                    return !endOfFrame && Time.frameCount >= mResumeFrame;
                case Wait.Seconds:
                    return !endOfFrame && Time.frameCount >= mResumeFrame && Time.time >= mResumeTime;
                case Wait.EndOfFrame:
                    return endOfFrame && Time.frameCount >= mResumeFrame;
                case Wait.Poll:
                    return !endOfFrame && Time.frameCount >= mResumeFrame && !mPoll.KeepWaiting;
                default:
                    return false;
            }
        }

        // Runs the routine up to its next yield and sets what it waits for.
        internal void Step()
        {
            while (!mDone)
            {
                bool more;
                try
                {
                    more = mRoutine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (mDone)
                {
                    return;
                }
                if (!more)
                {
                    Finish();
                    return;
                }
                var y = mRoutine.Current;
                mResumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w)
                {
                    mWait = Wait.Seconds;
                    mResumeTime = Time.time + w.m_Seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    mWait = Wait.EndOfFrame;
                    mResumeFrame = FrameLoop.InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                }
                else if (y is Coroutine other)
                {
                    if (other.mDone)
                    {
                        continue;
                    }
                    mWait = Wait.Coroutine;
                    other.mWaiters.Add(this);
                }
                else if (y is IEnumerator nested)
                {
                    var child = FrameLoop.StartCoroutine(mOwner, nested, null);
                    if (child.mDone)
                    {
                        continue;
                    }
                    mWait = Wait.Coroutine;
                    child.mWaiters.Add(this);
                }
                else if (y is YieldInstruction yi && !(y is WaitForFixedUpdate))
                {
                    if (!yi.KeepWaiting)
                    {
                        // Done already: Unity still resumes on the next frame.
                        mWait = Wait.Frame;
                    }
                    else
                    {
                        mWait = Wait.Poll;
                        mPoll = yi;
                    }
                }
                else
                {
                    mWait = Wait.Frame;
                }
                return;
            }
        }

        internal void Finish()
        {
            mDone = true;
            FrameLoop.RemoveCoroutine(this);
            var waiters = mWaiters.ToArray();
            mWaiters.Clear();
            foreach (var w in waiters)
            {
                if (!w.mDone)
                {
                    w.Step();
                }
            }
        }

        internal void Stop()
        {
            mDone = true;
            mWaiters.Clear();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    // A yield instruction written as code: the coroutine waits while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_Predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_Predicate(); }
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_Until;

        public WaitForSecondsRealtime(float time)
        {
            m_Until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < m_Until; }
        }
    }

    // Scene loads, unloads and asset loads: done when the frame loop has carried them out.
    public class AsyncOperation : YieldInstruction
    {
        internal bool mIsDone;
        internal float mProgress;
        private bool mAllowSceneActivation = true;
        internal Action mOnAllow;

        public bool isDone
        {
            get { return mIsDone; }
        }

        public float progress
        {
            get { return mIsDone ? 1f : mProgress; }
        }

        public int priority { get; set; }

        public bool allowSceneActivation
        {
            get { return mAllowSceneActivation; }
            set
            {
                mAllowSceneActivation = value;
                if (value)
                {
                    mOnAllow?.Invoke();
                }
            }
        }

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            mIsDone = true;
            mProgress = 1f;
            completed?.Invoke(this);
        }

        internal override bool KeepWaiting
        {
            get { return !mIsDone; }
        }
    }
}
