/*
 * Sets an undead region on the turn model for a chosen target. The target comes from
 * "var"."target" in the JSON param and is stored in the serialized _target field. Invoke passes
 * the target to turnModel.SetUndeadRegion and ignores the calc method. A KPI entry follows only
 * when the skill is not a composite child.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using Newtonsoft.Json;
using SimpleJSON;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// アンデッドのスキルの効果クラスです。
    /// </summary>
    public class Undead : AbstractSkillEffect
    {
        [JsonProperty] // 非IsPrimaryスキルで保存するため
        protected SkillTarget _target;

        /// <summary>
        /// new Undead() binds to this overload, because C# prefers a candidate with no omitted
        /// optional arguments. _target keeps its default value.
        /// </summary>
        public Undead()
            : base(null)
        {
        }

        /// <summary>
        /// walk around for JSON.NET.
        /// </summary>
        public Undead(string param = null)
            : base(param)
        {
            // Only a null param returns early, and it leaves _target at its default value.
            if (param == null)
            {
                return;
            }

            JSONNode n = JSON.Parse(param);
            JSONNode var = n["var"];
            // When "var" is absent, _target keeps default(SkillTarget), which is not necessarily
            // SELF. SELF is chosen only when "var" exists but has no "target".
            if (var != null)
            {
                _target = var["target"] != null ? (SkillTarget)SkillUtils.ToEnum<SkillTarget>(var["target"].Value) : SkillTarget.SELF;
            }
        }


        [JsonConstructor]
        public Undead(
            SkillTarget target
            )
            : base(null)
        {
            this._target = target;
        }


        /// <summary>
        /// スキルの種類を返します。
        /// </summary>
        [JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.UNDEAD; }
        }

        /// <summary>
        /// 効果対象
        /// </summary>
        [JsonIgnore]
        public SkillTarget Target
        {
            get { return _target; }
        }

        /// <summary>
        /// 効果対象にアンデッドの領域を設定します。
        /// </summary>
        public override void Invoke(
            ISkill skill,
            ModelVisitor turnModel,
            TurnStateMachine stateMachine,
            ICalcMethod method
            )
        {
            // The region is set for _target regardless of which calc method is passed.
            turnModel.SetUndeadRegion(skill, _target);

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

            var o = obj as Undead;
            // _target is not compared, so effects with different targets can still be equal if the
            // base comparison passes.
            return o != null && o.Type == Type;
        }
    }
}
