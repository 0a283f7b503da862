/*
 * Runs several enumerators side by side, advancing each once per MoveNext and dropping those that
 * finish, and reports true while any child still has work. Children come either as a ready list or
 * as a lazy sequence that stays unevaluated, and can still grow through Add, until the first
 * MoveNext turns it into the list. The inherited playing flag halts stepping mid-loop, and
 * ErrorHandler decides whether a throwing child is dropped.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
  public class ParallelRoutine : Routine
  {
    internal ParallelRoutine() { _children = new List<System.Collections.IEnumerator>(); }

    internal ParallelRoutine(IEnumerable<System.Collections.IEnumerator> routines)
    {
      _tasks = routines;
    }

    internal ParallelRoutine(List<System.Collections.IEnumerator> routines)
    {
      _children = routines;
    }

    public override void Add(System.Collections.IEnumerator e)
    {
      if (_tasks != null)
      {
        _tasks = _tasks.Concat(new[] { e });
      }
      else if (_children != null)
      {
        _children.Add(e);
      }
      else
      {
        throw new System.Exception("can't Add a child to Routine");
      }
    }

    public override void UnShift(System.Collections.IEnumerator e)
    {
      _children.Insert(0, e);
    }

    public override string ToString()
    {
      return string.Format("ParallelRoutine[{0}]", DebugID);
    }

    public override bool MoveNext()
    {
      if (_children == null && _tasks != null)
      {
        // The pending sequence is turned into a list once here, so later Add calls go to the list.
        _children = _tasks.ToList();
        _tasks = null;
      }

      if (!String.IsNullOrEmpty(DebugID)) Debug.Log("\tMoveNext[" + DebugID + "]:" + _isPlaying);

      bool isReady = false;
      // Finished children are collected and removed after the loop, because the list cannot change
      // while foreach walks it.
      List<System.Collections.IEnumerator> removes = new List<System.Collections.IEnumerator>();
      foreach (var enumerator in _children)
      {
        try
        {
          if (!_isPlaying) break;

          bool hasChildReady = enumerator.MoveNext();
          isReady = isReady ? true : hasChildReady;
          if (!hasChildReady)
          {
            removes.Add(enumerator);
          }
        }
        catch (Exception e)
        {
          // With a handler, a throwing child is dropped and the step still reports true, so the
          // remaining children keep running.
          if (ErrorHandler != null)
          {
            ErrorHandler(e);
            removes.Add(enumerator);
            isReady = true;
          }
          else
          {
            isReady = false;
            Debug.LogError(e);
          }
        }
      }

      if (_isPlaying)
      {
        foreach (var remove in removes)
        {
          _children.Remove(remove);
        }
      }

      return isReady;
    }

    public override object Current
    {
      get { return null; }
    }

    public override void Reset()
    {
    }
  }
}
