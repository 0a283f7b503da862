/*
 * A Buff that also registers attack penetration. The string constructor reads the target tribe
 * from "var"."pen_fx" in the JSON param, and uses Tribe.ALL when either key is missing. Invoke
 * first runs the Buff behaviour, then registers the skill in turnModel.PenetrateRegistory. A KPI
 * entry follows only when the skill is not a composite child.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using Newtonsoft.Json;
using SimpleJSON;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// 攻撃貫通のスキルの効果クラスです。
    /// </summary>
    public class Penetrate : Buff
    {
        /// <summary>
        /// walk around for JSON.NET.
        /// </summary>
        public Penetrate(string param = null)
            : base(param)
        {
            // A null or empty param leaves SpecTribe at default(Tribe), which is not necessarily
            // Tribe.ALL.
            if (string.IsNullOrEmpty(param))
            {
                return;
            }

            JSONNode n = JSON.Parse(param);
            JSONNode var = n["var"];
            // ALL is used only when the param parses but lacks "var" or "pen_fx". Otherwise the
            // pen_fx node is converted with SkillUtils.ToEnum.
            SpecTribe = (var == null || var["pen_fx"] == null) ? Tribe.ALL : SkillUtils.ToEnum<Tribe>(var["pen_fx"]);
        }

        [JsonConstructor]
        public Penetrate(
            SkillRange range,
            Tribe tribe,
            float mlt_max_fx,
            Tribe specTribe
            )
            : base(range, tribe, mlt_max_fx)
        {
            SpecTribe = specTribe;
        }

        /// <summary>
        /// スキルの種類を返します。
        /// </summary>
        [JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.PENETRATE; }
        }

        /// <summary>
        /// 貫通の対象となる属性。
        /// </summary>
        [JsonProperty]
        public Tribe SpecTribe { get; private set; }

        /// <summary>
        /// バフを発動し、貫通を登録します。
        /// </summary>
        public override void Invoke(
            ISkill skill,
            ModelVisitor turnModel,
            TurnStateMachine stateMachine,
            ICalcMethod method
            )
        {
            // The buff is applied before the penetration is registered.
            base.Invoke(skill, turnModel, stateMachine, method);

            turnModel.PenetrateRegistory.Register(skill, turnModel.IsSimulation);

            // Composite children skip this entry because CompositeEffect logs once for the parent.
            if (!turnModel.IsInvokedCompositeChild(skill))
            {
                turnModel.AddKPILog(skill, 0);
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var o = obj as Penetrate;
            // SpecTribe is not compared, so two Penetrate effects with different tribes can still
            // be equal if the base comparison passes.
            return o != null && o.Type == Type;
        }
    }
}
