/*
 * Skill effect that takes the skills invoking in turn state "4E", keeps those from a region other
 * than the current turn's, lets the calculation method pick one and calls Privent(true) on it.
 */
using System.Linq;
using System.Collections.Generic;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Skills.Effects
{
  public class Silent : AbstractSkillEffect
  {
    public Silent() : base(null) { }

    [Newtonsoft.Json.JsonIgnore]
    public override SkillType Type { get { return SkillType.MASOCHISTIC; } }

    public override void Invoke(ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method) {
      TurnState combo = stateMachine.GetState("4E");
      // Skills whose Region equals the turn's region are filtered out, so the turn's own skills
      // can never be picked.
      List<ISkill> allCombos = combo.InvokingSkills.Where((skill) => skill.Region != turnModel.TurnRegion).ToList();
      // The method returns null for an empty list, in which case nothing is cancelled.
      ISkill selected = method.Value<ISkill>(allCombos);
      if (selected == null) return;
      selected.Privent(true);
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }

    public override bool Equals(object obj) {
      if (!base.Equals(obj)) return false;

      var tobj = obj as Silent;

      if (tobj == null) return false;
      if (tobj.Type != Type) return false;
      return true;
    }
  }
}
