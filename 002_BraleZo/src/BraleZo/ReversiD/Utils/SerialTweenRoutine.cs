/*
 * Runs tweens in parallel, but first shifts each delay so they play end to end, with TimeSlide
 * entries pulling the next start earlier.
 */
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
  public class SerialTweenRoutine : ParallelRoutine
  {
    internal SerialTweenRoutine(List<Tween> tweens) : base(Convert(tweens)) { }

    static List<System.Collections.IEnumerator> Convert(List<Tween> tweens)
    {
      var list = new List<System.Collections.IEnumerator>();
      var offset = 0f;
      foreach (var tween in tweens)
      {
        if (tween is TimeSlide)
        {
          offset -= tween.time;
        }
        else
        {
          // E.g. a 0.4s tween, then a 0.3s one with delay 0.1 starts at 0.5; a 0.2 TimeSlide then
          // starts the next at 0.6.
          tween.delay += offset;
          offset = tween.delay + tween.time;
          list.Add(Tween(tween));
        } 
      }

      return list;
    }
  }
}
