/*
 * Picks min or max; NONE, at zero, is what an unset field holds.
 */
namespace BraleZo.ReversiD.Common
{
    /// <summary> 指定がない場合は最小値が使われるとみなして下さい </summary>
    public enum MinOrMax
    {
        NONE,
        MIN,
        MAX
    }
}
