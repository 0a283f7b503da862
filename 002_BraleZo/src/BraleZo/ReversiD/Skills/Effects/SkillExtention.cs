/*
 * Parses a JSON skill parameter into two values that other code can read. Value comes from
 * param.per and Tribe comes from var.target_tribe.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Models;
using SimpleJSON;
using System;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// スキルパラメータ
    /// </summary>
    public class SkillExtention : AbstractSkillEffect
    {
        public SkillExtention(string param = null) : base(param)
        {
            if (param == null) return;

            var n = JSON.Parse(param);
            var param_node = n["param"];
            if (param_node != null)
            {
                // per is a percentage turned into a fraction rounded to two decimals: 15 gives
                // 0.15 and 12.345 gives 0.12. A missing per gives 0, and a missing param node
                // leaves Value at 0.
                Value = (param_node["per"] != null) ? (float)Math.Round(param_node["per"].AsFloat * 0.01f, 2) : .0f;

            }
            var var = n["var"];
            if (var != null)
            {
                // A missing target_tribe key gives Tribe.ALL, while a missing var node leaves
                // Tribe at the enum's default value.
                Tribe = (var["target_tribe"] != null) ? SkillUtils.ToEnum<Tribe>(var["target_tribe"].Value) : Tribe.ALL;

            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.EXTENTION; }
        }

        public Tribe Tribe { get; private set; }

        public float Value { get; private set; }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Equality checks only the base result and the type, so two instances with different Value
        /// or Tribe compare equal whenever the base check passes.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var e = obj as SkillExtention;
            return (e != null && e.Type == this.Type);
        }
    }
}
