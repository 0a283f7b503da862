/*
 * Carries a fixed status increase read from the "absl" key of the JSON parameter. It defaults to
 * 0, and stays 0 when the parameter is null.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// ステ上昇
    /// </summary>
    public class StatusUp : AbstractSkillEffect
    {
        public StatusUp(string param = null) : base(param)
        {
            if (param == null) return;

            JSONNode n = SimpleJSON.JSON.Parse(param);
            Value = SkillParamParser.Parse<int>("absl", n, 0);
        }

        [Newtonsoft.Json.JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.STATUSUP; }
        }

        public int Value { get; private set; }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Unlike the other effects, equality also compares Value, so two status ups with different
        /// absl amounts are never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var e = obj as StatusUp;
            return (e != null && e.Type == this.Type && e.Value == this.Value);
        }
    }
}
