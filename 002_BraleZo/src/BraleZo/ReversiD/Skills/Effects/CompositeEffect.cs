/*
 * Expands one composite skill definition into one child skill per contained effect. For each
 * effect, in order, it builds an ImmutableSkillModel whose UqId is the composite's UqId plus a
 * sequence postfix. The child's end timing, invoke timing, method and condition are extracted from
 * the composite definition with the effect type's name as key. Begin timing, start condition,
 * primary flag and parameters are shared, while region and location come from the running skill.
 * Each child is created, marked started, recorded as a composite child on the turn model, and
 * registered in every state named by its timing. One KPI entry is logged for the composite;
 * Penetrate, Summon and Undead check IsInvokedCompositeChild and skip their own entries.
 */
using System;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using Newtonsoft.Json;
using SimpleJSON;
using UniLinq;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// 複合スキルの効果クラスです。
    /// </summary>
    public class CompositeEffect : AbstractSkillEffect
    {
        [JsonConstructor]
        public CompositeEffect(
            ISkillDef def,
            params ISkillEffect[] effects
            )
            : base(null)
        {
            // Because effects is a params array, calling this with only def leaves an empty array,
            // and Invoke then creates no children.
            _def = def;
            _effects = effects;
        }

        /// <summary>
        /// スキルの種類を返します。
        /// </summary>
        [JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.COMPOSISION; }
        }

        /// <summary>
        ///「複合スキルの構成定義」
        /// <br />それぞれの属性以外はImmutableSkillModelそのまま。
        /// <br />#に囲まれてる属性のみ、親のSkillModelからAttribute名（#を除いた文字列）のプロパティを取得する
        /// </summary>
        [JsonProperty]
        public ISkillDef _def { get; private set; }
        /// <summary>
        ///「複合スキルの効果群」
        /// </summary>
        [JsonProperty]
        public ISkillEffect[] _effects { get; private set; }

        /// <summary>
        /// 構成スキルを生成し、発動予約します。
        /// </summary>
        public override void Invoke(
            ISkill skill,
            ModelVisitor turnModel,
            TurnStateMachine stateMachine,
            ICalcMethod method
        )
        {
            // The postfix counter gives children 0, 1, 2 and so on in _effects order, so
            // reordering the effects changes the children's UqIds.
            var seq = 0;

            // The timings are joined into one string so they pass through ExtractMetaParam like
            // the other fields. For example, timings A and B become "A,B".
            var invokingStr = String.Join(",", _def.InvokeTiming.ToArray());

            _effects.ToList().ForEach(
                effect =>
                {
                    // The effect type's name is the key handed to ExtractMetaParam with '#'.
                    // LifeTime_Begin and Condition_Start are passed without extraction, so every
                    // child shares them.
                    var Id = effect.Type.ToString();
                    var childSkillModel = new ImmutableSkillModel(
                        uqid: SkillUtils.AddCompositeSkillUqIDPostfix(_def.UqId, seq++),
                        id: SkillUtils.SkillTypeToGroupId(effect.Type),
                        name: skill.Id,
                        description: string.Empty,
                        level: 1,
                        maxLevel: 1,
                        keep: false,
                        icon: false,
                        lifeTime_Begin: _def.LifeTime_Begin,
                        lifeTime_End: SkillUtils.ExtractMetaParam('#', Id, _def.LifeTime_End),
                        exec: SkillUtils.ExtractMetaParam('#', Id, invokingStr),
                        method: SkillUtils.ExtractMetaParam('#', Id, _def.Method),
                        condition_start: _def.Condition_Start,
                        condition: SkillUtils.ExtractMetaParam('#', Id, _def.Condition),
                        isPrimary: _def.IsPrimary,
                        parameter: _def.Param["param"],
                        variable: _def.Param["var"],
                        summon: _def.Param["summon"]
                        );

                    // Region and location come from the running skill, not from _def, so the
                    // children act where the composite was invoked.
                    childSkillModel.Region = skill.Region;
                    childSkillModel.SetLocation(skill.Location);

                    var childskill = SkillFactory.Create(childSkillModel);
                    childskill.IsStarted = true;
                    // Recording the child here lets its effect see through IsInvokedCompositeChild
                    // that it belongs to a composite, so it skips its own KPI log.
                    turnModel.AddInvokedCompositeChildSkill(childskill);

                    // 発動予約
                    childSkillModel.InvokeTiming.ForEach(st =>
                         {
                             // A child with several timings is registered once in each of the
                             // named states.
                             stateMachine.GetState(st).RegisterInvokingSkill(childskill, true);
                         });
                });

            // After all children are scheduled, the composite logs a single KPI entry with value
            // 0.
            turnModel.AddKPILog(skill, 0);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var o = obj as CompositeEffect;
            return o != null && o.Type == Type;
        }
    }
}
