using System;

namespace BraleZo.ReversiD.Bridge
{
    /// <summary>
    /// value.Pipe(f) is f(value): MainBattleBridge hands a built list of routines on to
    /// Routine.Serial or Routine2.Serial this way.
    /// </summary>
    internal static class PipeExtension
    {
        internal static TResult Pipe<T, TResult>(this T value, Func<T, TResult> f)
        {
            return f(value);
        }
    }
}
