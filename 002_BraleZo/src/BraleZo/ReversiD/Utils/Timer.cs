/*
 * Schedules callbacks after a delay in milliseconds using coroutines on one hidden,
 * scene-persistent object created on first use. Each timer gets an id kept in a shared set;
 * ClearTimeout removes it, so the callback is skipped when the wait ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
  public class Timer
  {
    public Timer() { }

    private static TimeoutBehavior instance;
    public static int SetTimeout(float delay_ms, Action callback, string name = null)
    {
      if (instance == null)
      {
        var obj = new GameObject();
        obj.name = "TimeoutBehavior";
        instance = obj.AddComponent<TimeoutBehavior>();
        GameObject.DontDestroyOnLoad(instance);
      }

      return instance.StartTimer(delay_ms, callback);
    }

    public static void ClearTimeout(int id)
    {
      if (instance != null)
      {
        instance.activeId.Remove(id);
      }
    }

    class TimeoutBehavior : MonoBehaviour
    {
      int id;
      public TimeoutBehavior() { }

      public HashSet<int> activeId = new HashSet<int>();
      public Dictionary<float, WaitForSeconds> waitCache = new Dictionary<float, WaitForSeconds>();
      public int StartTimer(float delay, Action action)
      {
        // Masking with int.MaxValue keeps ids non-negative after the counter wraps.
        id++; id &= int.MaxValue;
        activeId.Add(id);

        StartCoroutine(Timer(delay, id, action));
        return id;
      }

      IEnumerator Timer(float delay, int id, Action action)
      {
        if (!waitCache.ContainsKey(delay))
        {
          // One WaitForSeconds is cached per distinct delay and reused; 1500 ms waits 1.5 seconds.
          waitCache[delay] = new WaitForSeconds(delay / 1000f);
        }
        yield return waitCache[delay];

        if (activeId.Contains(id))
        {
          action();
          activeId.Remove(id);
        }
      }
    }
  }
}
