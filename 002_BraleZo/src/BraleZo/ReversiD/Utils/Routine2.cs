/*
 * Wraps IEnumerator coroutines in composable steps: leaf routines drive one child enumerator (an
 * action, a realtime wait, a single frame), while Serial and Parallel build RoutineGroup trees
 * that step their children on each MoveNext. Once MoveNext returns false or Stop is called, the
 * running flag stays cleared and later steps return false. A leaf that throws stops itself and
 * passes the exception to ErrorHandler, or rethrows it when none is set. EndTime sets how long a
 * step counts as in time, which serial groups read to decide when to move on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
  public class Routine2 : IEnumerator
  {
    protected IEnumerator _child = null;
    protected bool? _inTime = null;

    public Routine2()
    {
    }

    public Routine2(IEnumerator i)
    {
      _child = i;
    }

    public static Routine2 FromEnumerator(IEnumerator i)
    {
      return new Routine2(i);
    }

    public static Routine2 Empty()
    {
      return new EmptyRoutine();
    }

    public static Routine2 Func(Action f)
    {
      return new Routine2(ExecFunc(f));
    }

    /// <summary>
    /// The action runs inside the first MoveNext, which then returns false, so a serial group moves
    /// straight on to its next step in the same call.
    /// </summary>
    static IEnumerator ExecFunc(Action f)
    {
      if (f != null) f();
      yield break;
    }

    public static Routine2 Wait(float time)
    {
      return new Routine2(CheckTime(time));
    }

    /// <summary>
    /// Uses realtimeSinceStartup, so the wait ignores Time.timeScale; a time of zero or less ends
    /// on the first step.
    /// </summary>
    static IEnumerator CheckTime(float time)
    {
      var endTime = Time.realtimeSinceStartup + time;
      while (Time.realtimeSinceStartup < endTime)
      {
        yield return null;
      }
    }

    public static Routine2 WaitOneFrame()
    {
      return FromEnumerator(SpendOneFrame());
    }

    private static IEnumerator SpendOneFrame()
    {
      yield return null;
    }

    public static Routine2 Then(float delay, params IEnumerator[] e)
    {
      // The delay is the group's first child, so the given enumerators start only after it has
      // elapsed.
      var result = Serial(Wait(delay));
      foreach (var ie in e)
      {
        result.Add(ie);
      }
      return result;
    }

    protected bool _isRunning = true;

    public virtual bool MoveNext()
    {
      if (!_isRunning) return false;

      try
      {
        // A routine with no child finishes at once; a finished child is dropped so IsEmpty turns
        // true and Current gives null.
        var result = _child != null && _child.MoveNext();
        if (!result) _child = null;
        _isRunning = result;
        return result;
      }
      catch (Exception e)
      {
        // Stopping first leaves this routine empty, so an enclosing group skips it from then on.
        Stop();
        if (ErrorHandler == null) throw e;
        ErrorHandler(e);
        return false;
      }
    }

    public virtual object Current
    {
      get { return _child != null ? _child.Current : null; }
    }

    public virtual void Reset()
    {
      if (_child != null) _child.Reset();
    }

    public static Routine2 Serial(IEnumerable<IEnumerator> routines)
    {
      return Serial(routines.ToArray());
    }

    public static Routine2 Serial(params IEnumerator[] routines)
    {
      var rg = new RoutineGroup(routines);
      rg.isSerial = true;
      return rg;
    }

    public static Routine2 Parallel(IEnumerable<IEnumerator> routines)
    {
      return Parallel(routines.ToArray());
    }

    public static Routine2 Parallel(params IEnumerator[] routines)
    {
      return new RoutineGroup(routines);
    }

    /// <summary>
    /// The factory is called only when this step is reached, not when the routine is built; its
    /// result is added to an empty serial group, which hands its yields on as the step itself would.
    /// </summary>
    public static Routine2 Lazy(Func<IEnumerator> lazyFactory)
    {
      var lazy = Serial();
      return Serial(Func(() => { lazy.Add(lazyFactory()); }), lazy);
    }

    public static Routine2 Log(string log)
    {
      return Func(() => Debug.Log(log));
    }

    public static Routine2 LogWarning(string log)
    {
      return Func(() => Debug.LogWarning(log));
    }

    public static Routine2 LogError(string log)
    {
      return Func(() => Debug.LogError(log));
    }

    public string Name { get; set; }

    public virtual bool IsEmpty
    {
      get { return _child == null; }
    }

    public virtual void Stop()
    {
      _isRunning = false;
      _child = null;
    }

    public virtual void Add(IEnumerator i)
    {
      Debug.LogWarning("single Routine doesn't support add" + i);
    }

    public virtual void Add(params IEnumerator[] routines)
    {
      foreach (var r in routines)
      {
        Add(r);
      }
    }

    public Routine2 Named(string name)
    {
      Name = name;
      return this;
    }

    public Action<Exception> ErrorHandler { protected get; set; }

    public virtual int Count
    {
      get { return 0; }
    }

    internal bool IsOverridenEndTime
    {
      get { return _inTime != null; }
    }

    /// <summary>
    /// Read by serial groups: while a child is in time the group stops there, and once it is not,
    /// the group goes on to the next child in the same step.
    /// </summary>
    internal virtual bool InTime
    {
      get
      {
        if (IsEmpty) return false;
        if (!IsOverridenEndTime) return true;
        return _inTime.Value;
      }
    }

    public virtual Routine2 EndTime(float endTime)
    {
      // For example, EndTime(2) returns a parallel group that a serial parent holds at for two
      // real seconds, even if this routine ends sooner; after that the parent moves on while this
      // routine, if still running, keeps being advanced alongside later steps.
      _inTime = true;
      return Parallel(this, Then(endTime,
        Func(() => _inTime = false)
        ));
    }
  }

  /// <summary>
  /// The routine helpers in extension form, for a sequence of routines built with Select.
  /// </summary>
  public static class RoutineExtensions
  {
    public static Routine2 Serial(this IEnumerable<IEnumerator> routines)
    {
      return Routine2.Serial(routines);
    }
  }
}
