/*
 * Runs queued enumerators one after another: MoveNext advances the current one and, when it
 * finishes, takes the next from the queue and steps it in the same call. Children come as a queue,
 * a single enumerator, or a lazy sequence that stays unevaluated and can grow through Add until
 * the first MoveNext. The inherited playing flag halts stepping, and DisposeChildren stops every
 * child Routine and empties the queue.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
  public class SerialRoutine : Routine
  {
    private System.Collections.IEnumerator current = null;

    protected Queue<System.Collections.IEnumerator> _routines;


    internal SerialRoutine(IEnumerable<System.Collections.IEnumerator> routines)
    {
      _tasks = routines;
    }

    internal SerialRoutine()
    {
      _routines = new Queue<System.Collections.IEnumerator>();
    }

    internal SerialRoutine(System.Collections.IEnumerator routine)
    {
      _routines = new Queue<System.Collections.IEnumerator>();
      _routines.Enqueue(routine);
    }

    internal SerialRoutine(Queue<System.Collections.IEnumerator> routines)
    {
      _routines = routines;
    }

    protected override void DisposeChildren()
    {
      if (!String.IsNullOrEmpty(DebugID)) Debug.Log("DisposeChildren:" + DebugID);
      var c1 = current as Routine;
      if (c1 != null)
      {
        c1.Stop();
      }
      foreach (var enumerator in _routines)
      {
        var c2 = enumerator as Routine;
        if (c2 != null)
        {
          c2.Stop();
        }
      }
      _routines.Clear();
    }

    public override void Add(System.Collections.IEnumerator e)
    {
      if (_tasks != null)
      {
        _tasks = _tasks.Concat(new[] { e });
      }
      else if (_routines != null)
      {
        _routines.Enqueue(e);
      }
      else
      {
        throw new System.Exception("can't Add a child to Routine");
      }
    }

    public override void UnShift(System.Collections.IEnumerator e)
    {
      // The queue is rebuilt so the new enumerator runs before all those still waiting; the one
      // already running is unaffected.
      var oldTasks = new Queue<System.Collections.IEnumerator>(_routines);
      _routines = new Queue<System.Collections.IEnumerator>();

      Add(e);
      foreach (var task in oldTasks)
      {
        Add(task);
      }
    }

    public override string ToString()
    {
      return string.Format("SerialRoutine[{0}]", DebugID);
    }

    public override bool MoveNext()
    {
      if (_routines == null && _tasks != null)
      {
        _routines = new Queue<System.Collections.IEnumerator>();
        _tasks.ToList().ForEach(_routines.Enqueue);
        _tasks = null;
      }

      if (!String.IsNullOrEmpty(DebugID)) Debug.Log("\tMoveNext[" + DebugID + "]:" + _isPlaying);

      if (!_isPlaying) return false;

      if (current == null)
      {
        if (_routines.Count == 0) return false;
        current = _routines.Dequeue();
      }

      var result = false;
      try
      {
        result = current.MoveNext();
      }
      catch (Exception e)
      {
        // With or without a handler, result stays false, so a throwing child counts as finished
        // and the next queued one takes over.
        if (ErrorHandler != null)
        {
          ErrorHandler(e);
        }
        else
        {
          result = false;
          Debug.LogError(e);
        }
      }

      // For example, with A running and B queued: when A returns false, B is dequeued and stepped
      // by the recursive call, which returns B's result since the queue is now empty.
      if (_routines.Count == 0) return result;
      if (result) return true;
      current = _routines.Dequeue();
      return MoveNext();
    }

    public override object Current
    {
      get { return current.Current; }
    }

    public override void Reset()
    {
    }

    public override bool IsEmpty
    {
      // Only waiting entries count; the routine now running is no longer in the queue.
      get { return _routines.Count == 0; }
    }
  }
}
