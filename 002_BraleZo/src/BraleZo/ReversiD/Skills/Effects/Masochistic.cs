/*
 * Skill effect whose action depends on the context. Before an attack it registers a buff for the
 * acting card from the first calculation. At damage time it deals the second calculation's value
 * to the acting model and logs it. Other contexts do nothing.
 */
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Skills.Effects
{
  public class Masochistic : AbstractSkillEffect
  {
    public Masochistic() : base(null) { }

    [Newtonsoft.Json.JsonIgnore]
    override public SkillType Type { get { return SkillType.MASOCHISTIC; } }

    override public void Invoke(ISkill skill, ModelVisitor turnModel, SkillValueContext context, TurnStateMachine stateMachine, ICalcMethod method) {
      // The method must be an IndependentCalcMethodGroup ("A,B") holding at least two entries; any other type gives
      // null here.
      IndependentCalcMethodGroup cms = method as IndependentCalcMethodGroup;
      float damage;
      switch (context)
      {
      case SkillValueContext.ATK: // 攻撃前効果
          // The buff is keyed by the card's UqId and carries the skill's aura flag and whether
          // this turn is a simulation.
          BuffRegistry.Register(turnModel.Card.UqId, skill, cms[0].Value(turnModel), skill.IsAura, turnModel.IsSimulation);
          break;
      case SkillValueContext.DMG:
          damage = cms[1].Value(turnModel);
          // The same damage value goes to the self-damage call and to the KPI log.
          turnModel.AddDMGToSelf(skill, damage);
          turnModel.AddKPILog(skill, damage);
          break;
      }
    }

    override public int GetHashCode()
    {
      return base.GetHashCode();
    }

    override public bool Equals(object obj)
    {
      // Equality requires base equality, a Masochistic instance and the same Type.
      if (!base.Equals(obj)) return false;

      Masochistic tobj = obj as Masochistic;

      if (tobj == null) return false;
      if (tobj.Type != Type) return false;
      return true;
    }
  }
}
