/*
 * Summons onto cells chosen by the calc method. Cells already targeted by earlier summons this
 * turn are passed to method.Value as its exclusions. Each returned cell goes through
 * SummonsRegistory.Summon, and the results are appended to turnModel.SummonInfos. A KPI entry
 * follows only when the skill is not a composite child.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using Newtonsoft.Json;
using SimpleJSON;
using UniLinq;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// 召喚スキルの効果クラスです。
    /// </summary>
    public class Summon : AbstractSkillEffect
    {
        /// <summary>
        /// walk around for JSON.NET.
        /// </summary>
        public Summon(string param = null)
            : base(param)
        {
        }

        /// <summary>
        /// スキルの種類を返します。
        /// </summary>
        [JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.SUMMON; }
        }

        /// <summary>
        /// 召喚可能なセルに召喚します。
        /// </summary>
        public override void Invoke(
            ISkill skill,
            ModelVisitor turnModel,
            TurnStateMachine stateMachine,
            ICalcMethod method
            )
        {
            // 召喚可能なセルは、まだ召喚予約されていないセルから
            var summonedCells = turnModel.SummonInfos.Select(info => info.TargetCell).ToList();
            // The existing summons' target cells are handed to method.Value as its exclusions
            // argument.
            var availableCells = method.Value(turnModel, skill, summonedCells).ToList();
            // When no cell is returned, nothing is summoned and no KPI entry is logged.
            if (availableCells.Count == 0)
            {
                return;
            }

            // 召喚
            var summonedInfos = availableCells.Select(
                cell => SummonsRegistory.Summon(
                    skill.UqId,
                    cell,
                    skill,
                    turnModel,
                    stateMachine)
            );

            // Select is lazy, so SummonsRegistory.Summon runs once per cell only when ToList
            // enumerates it here. The list is replaced rather than changed in place.
            turnModel.SummonInfos = turnModel.SummonInfos.Concat(summonedInfos).ToList();

            // As with other effects, composite children leave the KPI entry to CompositeEffect.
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

            Summon o = obj as Summon;
            return o != null && o.Type == Type;
        }
    }
}
