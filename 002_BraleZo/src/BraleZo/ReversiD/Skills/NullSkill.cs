/*
 * Placeholder skill with a fixed identity: Id "0", name "NullSkill", an empty description, and no
 * combo, trap or aura. It is built on NullSkillDef.Instance with every part passed as null, so the
 * Skill constructor fills in its null-object condition, effect and calc method.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;
using UnityEngine.Events;

namespace BraleZo.ReversiD.Skills
{
	// ReSharper disable InconsistentNaming
    public class NullSkill : Skill
	{
        /// <summary>
        /// Marked as the JSON constructor so deserialization goes through the parameterless path
        /// and always gets these defaults.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public NullSkill():base(NullSkillDef.Instance, null, null, null, null){}

        public static readonly string STRING_EXP = "NullSkill";

        public override string Id { get { return "0"; } }

        public override string Name { get { return STRING_EXP; } }

        public override string Description { get { return string.Empty; } }

		[Newtonsoft.Json.JsonIgnore]
		public override bool Comboable { get { return false; } }

		[Newtonsoft.Json.JsonIgnore]
        public override SkillType Type { get { return SkillType.UNKNOWN; } }

		[Newtonsoft.Json.JsonIgnore]
        public override bool IsTrap { get { return false; } }

		[Newtonsoft.Json.JsonIgnore]
        public override bool IsAura { get { return false; } }

        public override string ToString()
        {
            // Shorter than Skill.ToString: region, type, effect and condition are left out.
            return String.Format(@"{0}<{1}> <{2}> {3}
        primary: {4}
		IsDead: {5}", Name, Id, IsPrimary ? "Primary" : "COMBO", UqId, IsPrimary ? "yes" : "no", IsDead);
        }
	}
    // ReSharper restore InconsistentNaming
}
