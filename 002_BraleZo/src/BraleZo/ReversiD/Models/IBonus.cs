/*
 * Describes a bonus: id, type, text, a FromTime to ToTime period as doubles, a half stamina flag
 * and whether it is in session.
 */
using System;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Models
{
	public interface IBonus
	{
		int Id { get; }
		BonusType Type { get; }
		string Description { get; }
		double FromTime { get; }
		double ToTime { get; }
		bool IsHalfStaminaBonus { get; }
		bool InSession { get; }
	}
}
