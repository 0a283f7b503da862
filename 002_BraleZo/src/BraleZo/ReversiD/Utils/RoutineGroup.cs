/*
 * Holds child routines, wrapping plain enumerators in Routine2, and advances them as a parallel or
 * a serial group. In parallel mode every non-empty child steps each call and the group runs while
 * any reports more work; in serial mode children step in order until one is still in time. When
 * the group finishes or is stopped its children are dropped, so IsEmpty turns true and Add does
 * nothing.
 */
using System;
using System.Collections;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
  public class RoutineGroup : Routine2
  {
    protected Routine2[] _children = null;


    public RoutineGroup(params IEnumerator[] routines)
    {
      _children = routines.Select(r =>
      {
        var childInfo = r as Routine2;
        return childInfo ?? new Routine2(r);
      }).ToArray();
    }

    internal bool isSerial { get; set; }

    public override bool IsEmpty
    {
      get { return _children == null || _children.Length == 0; }
    }

    internal override bool InTime
    {
      get
      {
        if (IsOverridenEndTime) return _inTime.Value;
        return _children != null && _children.Any(c => c.InTime);
      }
    }

    public override void Add(IEnumerator i)
    {
      if (_children == null) return;

      var child = i as Routine2;
      child = child ?? new Routine2(i);
      var oldCount = _children.Length;
      var newRoutines = new Routine2[oldCount + 1];
      Array.Copy(_children, newRoutines, oldCount);
      newRoutines[oldCount] = child;
      _children = newRoutines;
    }

    public override int Count
    {
      get { return IsEmpty ? 0 : (_children != null ? _children.Length : 0); }
    }

    public override void Stop()
    {
      base.Stop();
      if (_children != null)
      {
        foreach (Routine2 rc in _children)
        {
          rc.Stop();
        }
      }

      _children = null;
    }

    public override bool MoveNext()
    {
      if (!_isRunning)
      {
        _children = null;
        return false;
      }

      var result = false;
      var len = _children.Length;
      for (var i = 0; i < len; i++)
      {
        // A child's callback may stop this group during the loop, which nulls the array.
        if (_children == null) break;

        Routine2 routine = _children[i];
        // Finished children are empty and skipped, so in serial mode the first non-empty child is
        // the current step; a child that finishes in this call is no longer in time, letting the
        // loop start the next one at once.
        if (routine.IsEmpty) continue;

        try
        {
          var children_result = routine.MoveNext();
          result = children_result ? true : result;
          _child = routine;

          if (isSerial && routine.InTime) break;
        }
        catch (Exception e)
        {
          // A plain Routine2 child that throws has already stopped itself, so from the next call
          // it is skipped and the group carries on.
          result = true;

          if (ErrorHandler == null) Debug.LogError(e);
          else ErrorHandler(e);

          break;
        }
      }

      _isRunning = result && _children != null;
      if (!_isRunning) _children = null;

      return _isRunning;
    }

    public override object Current
    {
      get { return isSerial ? base.Current : null; }
    }
  }
}
