/*
 * Base contract for battle rules; HasRule tells whether any rule applies.
 */
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public interface IBattleRule
    {
        bool HasRule { get; }
    }
}
