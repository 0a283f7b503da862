/*
 * Delegate that takes no arguments and returns a string when invoked.
 */
namespace BraleZo.ReversiD.Dev
{
    public delegate string Callback();
}
