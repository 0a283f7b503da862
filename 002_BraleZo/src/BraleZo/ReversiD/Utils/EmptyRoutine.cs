/*
 * Ends on its first step without yielding, and clears the running flag.
 */
namespace BraleZo.ReversiD.Utils
{
  internal class EmptyRoutine : Routine2
  {
    internal EmptyRoutine() { }

    public override bool MoveNext()
    {
      _isRunning = false;
      return false;
    }
  }
}
