/*
 * Condition that passes when the opponent held at least a given percentage of max HP before the
 * attack and is now at 0 HP.
 */
using UnityEngine;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using Newtonsoft.Json;
using SimpleJSON;
using Card = BraleZo.ReversiD.Models.ICard;

namespace BraleZo.ReversiD.Skills
{
	public class DMGPerMaxHP : DefaultCondition
	{
        [JsonProperty]
		private readonly int _value;

		public DMGPerMaxHP(JSONNode param)
		{
			_value = Mathf.RoundToInt(param["param"]["per"].AsFloat);
		}

		[JsonConstructor]
		public DMGPerMaxHP(int per)
		{
			_value = per;
		}

		public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
		{
			int totalHp = mVisitor.Opponent_TotalHP;
			int currentHp = mVisitor.Opponent_CurrentHP;
			int currentHpBeforeATK = mVisitor.Opponent_CurrentHP_BeforeATK;

			// The skill must also not be prevented and must be owned by the side not taking the
			// turn. For example, with per 50 and 60 of 100 HP before the attack, floor(60) = 60,
			// so 50 <= 60 holds and the condition passes if current HP is 0.
			return !skill.IsPrevented &&
				skill.Region != mVisitor.TurnRegion &&
				_value <= Mathf.FloorToInt((currentHpBeforeATK / (float)totalHp) * 100)
			    && currentHp == 0;
		}
	}
}
