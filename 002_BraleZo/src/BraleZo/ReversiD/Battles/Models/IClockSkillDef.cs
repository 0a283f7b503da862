/*
 * Skill definition with a clock type, an integer duration and a call that decrements it.
 */
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;

namespace BraleZo.ReversiD.Battles.Models {
	public interface IClockSkillDef : ISkillDef {
		ClockType ClockType { get; }
		int Duration { get; }

		void DecrementDuration();
	}
}
