/*
 * Condition that passes when the base condition holds and the chosen side has at least one card on
 * the board with a qualifying secondary skill. That skill must be real, non-primary and non-aura,
 * with a live, unprevented instance in the state machine. The side is fixed relative to the player
 * whose turn it is, not to the skill's owner.
 */
using System.Linq;

using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Skills
{
    public class HasCombo : DefaultCondition
    {
        /// <summary>
        /// Get SkillTarget from constructor parameter
        /// </summary>
		[JsonProperty]
        private readonly SkillTarget _target;

        public HasCombo(JSONNode param)
        {
            _target = param["var"]["target"] != null ? ToEnum<SkillTarget>(param["var"]["target"]) : default(SkillTarget);
        }

		[JsonConstructor]
		public HasCombo(SkillTarget target)
		{
			_target = target;
		}

		/// <summary>
		/// Call backe active when target piece has secondary skill.
		/// </summary>
		public override bool CanInvoke (ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // A missing or unparsed target disables the condition with a warning instead of
            // picking a side.
            if (_target == SkillTarget.UNKNOWN)
            {
                Debug.LogWarning("unknown target. check parameter has 'target : self | enemy'");
                return false;
            }

            var turnRegion = mVisitor.TurnRegion;
			// SELF means the turn region, and any other known target means the opposite region.
			var region = _target == SkillTarget.SELF ? turnRegion : BattleUtils.InvertRegion(turnRegion);

            return base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement) && 
                visitor.Board.FilledCells.Where(cell => cell.HasCard && cell.Region == region).Any(cell =>
                {
					ISkillDef def = cell.Card.Skill_Secondary;
                    ISkill s = visitor.StateMachine.GetSkillBySkillDef(def);
					return def != null && !(def is NullSkillDef) && !def.IsPrimary && !def.IsAura && s != null && !s.IsPrevented;
				});
        }

		public override int GetHashCode ()
		{
			// The hash depends only on _target, computed as 23 * (37 + target). This matches
			// Equals, which also requires equal targets.
			int result = 23;
			result *= 37 + (int)_target;
			return result;
		}

		public override bool Equals (object obj)
		{
			bool result = base.Equals(obj);

			if(result)
			{
				HasCombo casted = obj as HasCombo;
				if (casted != null) {
					result &= casted._target == _target;
				} else {
					result = false;
				}
			}

			return result;
		}
	}
}
