/*
 * Calculation method that returns a list of skills from allSkills, chosen by FetchType. Value
 * first drops skills standing on any location being flipped this turn. It then filters by kind,
 * sorts by UqId and, when Random is non-zero, keeps only that many from the front. The JSON
 * constructor reads the type from "var" and the count from param.absl; the other constructor is
 * the one Newtonsoft uses.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Skills
{
  public class FetchSkill : AbstractCalcMethod
  {
    public enum FetchType
    {
      SKILL,
      COMBO,
      AURA,
      TRAP,
      POISON,
    }

    [Newtonsoft.Json.JsonProperty]
    readonly FetchSkill.FetchType Type;
    readonly int Random;

    public FetchSkill(SimpleJSON.JSONNode param)
    {
      // On any parse error the exception is logged and the fields keep their defaults: Type SKILL,
      // the first member, and Random 0.
      try
      {
        SimpleJSON.JSONNode type = param["var"];
        Type = ToEnum<FetchSkill.FetchType>("enum", type);

        // Random is 0 when param or absl is absent, which means no limit in Value.
        Random = param["param"] != null && param["param"]["absl"] != null ? (int)BattleUtils.ResolveParamAbsolute(param["param"]["absl"].AsFloat) : 0;
      }
      catch (System.Exception e)
      {
        Debug.LogError(e);
      }
    }

    [Newtonsoft.Json.JsonConstructor]
    public FetchSkill(FetchSkill.FetchType type, int random)
    {
      Type = type;
      Random = random;
    }

    public override List<ISkill> Value(ModelVisitor turnModel, ISkill skill, List<ISkill> allSkills) {
      // Skills whose Location equals the Location of any flip are excluded from every case except
      // SKILL.
      var all = allSkills.Where((s) => !turnModel.FLines.Flips.Any((flip) => flip.Location.Equals(s.Location)));
      switch (Type)
      {
      case FetchType.SKILL:
        // SKILL ignores allSkills and the flip filter and returns only the placed skill.
        return new List<ISkill>() { turnModel.PlacedSkill };
      case FetchType.COMBO:
        var combos = all
           .Where((s) => !s.IsAura)
           .Where((s) => !s.IsPrimary)
           .Where((s) => !s.IsPrevented)
           .OrderBy((s) => s.UqId).ToList();
        // Example: with Random 2 and combos of UqId 9, 3 and 5, the result is [3, 5]; with Random
        // 0 all three are returned.
        return Random != 0 ? combos.Take(Random).ToList() : combos;
      case FetchType.AURA:
        var auras = all
           .Where((s) => s.IsAura)
           .Where((s) => !s.IsPrevented)
           .OrderBy((s) => s.UqId).ToList();
        return Random != 0 ? auras.Take(Random).ToList() : auras;
      case FetchType.TRAP:
        // TRAP yields null, not an empty list.
        return null;
      case FetchType.POISON:
        var poisons = all
           .Where((s) => !s.IsPrevented)
           .Where((s) => s.Type == SkillType.POISON)
           .OrderBy((s) => s.UqId).ToList();
        return Random != 0 ? poisons.Take(Random).ToList() : poisons;
      default:
        throw new Exception("invalid type");
      }
    }
  }
}
