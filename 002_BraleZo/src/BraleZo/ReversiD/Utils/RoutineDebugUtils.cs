/*
 * Tags routines with the call site that created them and logs Mono heap growth between BeginSample
 * and EndSample. Resister hands out increasing ids mapped to the first stack frame outside the
 * routine, tween and debug files; EndSample looks the id up, so it must come from Resister. One
 * static field holds the starting heap size, so sample pairs cannot nest.
 */
using System.Collections.Generic;
using UniLinq;

namespace BraleZo.ReversiD.Utils
{
  public static class RoutineDebugUtils
  {
    public static bool PrintEveryFrame = false;
    public static int WarningHeapSize = 80;
    private static readonly Dictionary<int, string> _idToCaller = new Dictionary<int, string>();
    private static int _sid = 0;
    private static int lastHeap;

    public static int Resister()
    {
      var stackTrace = new System.Diagnostics.StackTrace(true);
      var frames = stackTrace.GetFrames();

      var thisFrame = frames.FirstOrDefault(stackFrame =>
      {
        var file = stackFrame.GetFileName();
        return !string.IsNullOrEmpty(file) &&
               !file.Contains("Routine.cs") &&
               !file.Contains("Routine2.cs") &&
               !file.Contains("Enumerable.cs") &&
               !file.Contains("Tween.cs") &&
               !file.Contains("RoutineDebugUtils.cs");
      });

      var stack = thisFrame != null ? thisFrame.ToString() : "<color=red>unknown (maybe Routine2.Lazy(GetEnumerator()))</color>";

      _idToCaller.Add(++_sid, "<b>" + stack + "</b>");
      return _sid;
    }

    public static void BeginSample()
    {
      lastHeap = (int)UnityEngine.Profiler.GetMonoUsedSize();
    }

    public static void EndSample(int uqid, string name)
    {
      var nextHeap = (int)UnityEngine.Profiler.GetMonoUsedSize();
      // A start value of zero or less gives a zero difference, so nothing is flagged before the
      // first BeginSample.
      var diff = lastHeap <= 0 ? 0 : nextHeap - lastHeap;
      var frame = UnityEngine.Time.frameCount;
      // With the default 80 the threshold is 81920 bytes; a growth of 102400 bytes is logged in
      // yellow as 100 kb.
      var isOverHead = diff > WarningHeapSize*1024;

      if (PrintEveryFrame || isOverHead)
      {
        var color = isOverHead ? "<color=yellow>" : string.Empty;
        var closeColor = isOverHead ? "</color>" : string.Empty;
        UnityEngine.Debug.Log(
          string.Format("<b>{0}</b> invokeing... Routine[{1}] {2}. heap:{3} kb ({4}{5} kb{6})", frame, name,
                        _idToCaller[uqid], lastHeap/1024.0f, color, diff/1024.0f, closeColor));
      }
    }
  }
}
