/*
 * Marks deck cards as confused in turnModel.ConfusionRegistry. The method must be a
 * BackStagePicker, which supplies the deck info. Cards that are already confusing are handed to
 * the picker's Value as its exclusions argument. Each card it returns is then registered by UqId.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using Newtonsoft.Json;
using SimpleJSON;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// 味方のデッキの任意の枚数の呪印発動状態を攻撃列終了まで無効化します。
    /// </summary>
    public class Confusion : AbstractSkillEffect
    {
        public Confusion(string param = null)
            : base(param)
        {
        }

        [JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.CONFUSION; }
        }

        public override void Invoke(
            ISkill skill,
            ModelVisitor turnModel,
            TurnStateMachine stateMachine,
            ICalcMethod method
            )
        {
            var backStagePicker = method as BackStagePicker;
            if (backStagePicker == null)
            {
                Debug.LogError(string.Format("confusion skill's method must be BackStagePicker.\n{0}", new object[] { }));
                return;
            }

            var backStageInfo = backStagePicker.GetDeckInfo(turnModel, skill);
            // Where is lazy, so the IsConfusing check runs only when method.Value enumerates the
            // sequence. That happens before any card below is registered.
            var confusedCards = backStageInfo.Entries.Where(bs => turnModel.ConfusionRegistry.IsConfusing(bs.UqId));
            var availableBackStages = method.Value(turnModel, skill, confusedCards);

            // ToList materializes the picker's result first, so the registrations cannot change
            // the sequence while it is being iterated.
            availableBackStages.ToList().ForEach(card =>
            {
                turnModel.ConfusionRegistry.Register(card.UqId);
            });
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            Confusion o = obj as Confusion;
            return o != null && o.Type == Type;
        }
    }
}
