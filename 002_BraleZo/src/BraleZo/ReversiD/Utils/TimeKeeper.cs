/*
 * Wait yields each frame until Complete is called; completion is one-way and cannot be reset.
 */
using System.Collections;
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
  public class TimeKeeper
  {
    public TimeKeeper() {}

    public bool IsComplete { get; private set; }
    public void Complete() { IsComplete = true; }
    public IEnumerator Wait()
    {
      while (!IsComplete) yield return null;
    }
  }
}
