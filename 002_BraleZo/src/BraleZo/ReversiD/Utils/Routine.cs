/*
 * Serves as the base for composable coroutine-style enumerators and holds the static factories
 * that build serial, parallel, wait, tween, action and lazy routines. The base class finishes on
 * its first MoveNext and ignores Add, so subclasses give the real stepping and storage. Stop
 * clears _isPlaying and then stops every child that is itself a Routine before clearing the child
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
    public class Routine : IEnumerator
    {
        protected IEnumerable<IEnumerator> _tasks;
        protected List<IEnumerator> _children;
        protected bool _isPlaying = true;

        public string DebugID { get; set; }

        // class factories
        public static Routine Serial()
        {
            return new SerialRoutine();
        }

        public static Routine Serial(Queue<IEnumerator> routines)
        {
            return new SerialRoutine(routines);
        }

        public static Routine Serial(params IEnumerator[] routines)
        {
            // The arguments are enqueued in order, so the serial routine runs them as listed.
            Queue<IEnumerator> queue = new Queue<IEnumerator>();
            foreach (IEnumerator routine in routines) {
                queue.Enqueue(routine);
            }
            return new SerialRoutine(queue);
        }

        public static Routine Serial(IEnumerable<IEnumerator> routines)
        {
            return new SerialRoutine(routines);
        }

        public static Routine Parallel()
        {
            return new ParallelRoutine();
        }

        public static Routine Parallel(List<IEnumerator> routines)
        {
            return new ParallelRoutine(routines);
        }

        public static Routine Parallel(params IEnumerator[] routines)
        {
            List<IEnumerator> list = new List<IEnumerator>();
            foreach (IEnumerator routine in routines) {
                list.Add(routine);
            }
            return new ParallelRoutine(list);
        }

        public static Routine Parallel(IEnumerable<IEnumerator> routines)
        {
            return new ParallelRoutine(routines);
        }

        public static Routine Func(Action action)
        {
            // The action runs on the wrapped enumerator's first MoveNext, not when Func is called.
            return Serial(_Func(action));
        }

        /// <summary>
        /// Funcのラッパー
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private static IEnumerator _Func(Action action)
        {
            if (action != null) {
                action();
            }

            // This yields once after the action, so the wrapper spans one step.
            yield return 0;
        }

        public static Routine Empty()
        {
            return Serial();
        }

        public static WaitRoutine Wait(float delay)
        {
            return new WaitRoutine(delay);
        }

        public static Routine Then(float delay, params IEnumerator[] e)
        {
            // The wait is added first and every child after it, so the children run in sequence
            // after the delay.
            var routine = Serial(Wait(delay));

            foreach (var child in e) {
                routine.Add(child);
            }

            return routine;
        }

        public static TweenRoutine Tween(Tween tween)
        {
            return new TweenRoutine(tween);
        }

        /// <summary>
        /// シリアルに実行するTweenルーチンです
        /// </summary>
        public static SerialTweenRoutine SerialTween(params Tween[] tweens)
        {
            List<Tween> tmps = new List<Tween>();
            tmps.AddRange(tweens);
            return new SerialTweenRoutine(tmps);
        }

        public static Routine Lazy(Func<IEnumerator> lazyFactory)
        {
            var lazy = Parallel();
            // lazyFactory runs only when the serial sequence reaches the Func step; its enumerator
            // then goes into the empty parallel routine that runs next, so creation waits until
            // that point.
            return Serial(Func(
                () => lazy.Add(lazyFactory())
                ), lazy);
        }

        // public:
        public int Count { get { return _children != null ? _children.Count : 0; } }

        public virtual bool IsEmpty { get { return Count == 0; } }

        public virtual void Add(IEnumerator e)
        {
            // The base Add discards the enumerator; only subclasses store children.
            ;
        }

        public virtual void Add(params IEnumerator[] routines)
        {
            foreach (IEnumerator routine in routines) {
                // Each item goes through the single-item Add, so an override of that overload
                // receives every item.
                Add(routine);
            }
        }

        public virtual void UnShift(IEnumerator e)
        {
            ;
        }

        protected virtual void DisposeChildren()
        {
            if (!string.IsNullOrEmpty(DebugID))
            {
                Debug.Log("DisposeChildren:" + DebugID);
            }

            if (_children == null) {
                return;
            }

            foreach (IEnumerator child in _children) {
                // Only children that are Routines get Stop; plain IEnumerators are just dropped by
                // Clear.
                Routine childRoutine = child as Routine;
                if (childRoutine != null) {
                    childRoutine.Stop();
                }
            }

            _children.Clear();
        }

        public override string ToString()
        {
            return string.Format("Routine[{0}]", DebugID ?? string.Empty);
        }

        public virtual void Stop()
        {
            if (!string.IsNullOrEmpty(DebugID))
            {
                Debug.Log("Stop:" + DebugID);
            }

            // _isPlaying is cleared before the children are disposed, so subclasses that check it
            // stop advancing.
            _isPlaying = false;
            DisposeChildren();
        }

        #region IEnumerator

        public System.Action<Exception> ErrorHandler { get; set; }

        /// <summary>
        /// The base routine finishes at once.
        /// </summary>
        public virtual bool MoveNext() { return false; }

        public virtual object Current { get { return null; } }

        public virtual void Reset() { ; }

        #endregion
    }
}
