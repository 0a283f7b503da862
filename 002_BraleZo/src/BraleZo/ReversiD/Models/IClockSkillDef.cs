/*
 * Skill definition with a clock type and a duration that can be decremented.
 */
using BraleZo.ReversiD.Skills.Effects;

namespace BraleZo.ReversiD.Models
{
    public interface IClockSkillDef : ISkillDef
    {
        ClockType ClockType { get; }

        int Duration { get; }

        void DecrementDuration();
    }
}
