/*
 * Builds an ExtentionInfo for a skill definition: only skills whose Id contains "SLU" are marked
 * usable, with tribe and value taken from a SkillExtention built on ParamStr.
 */
using BraleZo.ReversiD.Skills.Effects;

namespace BraleZo.ReversiD.Common
{
  public struct ExtentionInfo
  {
    public bool IsAvarable;
    public Tribe Tribe;
    public float Value;
    public ExtentionTarget Target;
    public override string ToString()
    {
      return string.Format("ExtentionInfo\n  IsAvarable:{0}\n  Tribe:{1}\n  Value:{2}\n  Target:{3}",
        IsAvarable, Tribe, Value, Target);
    }
  }

  public static class SkillExtendUtils
  {
    public static ExtentionInfo GetExtentionInfo(Models.ISkillDef skillDef)
    {
      // Other skills get the default struct: IsAvarable false, Value 0 and default enum fields.
      if (!skillDef.Id.Contains("SLU"))
        return new ExtentionInfo();

      var skillExtention = new SkillExtention(skillDef.ParamStr);
      // Ids containing "SLU_S" target SELF; every other "SLU" id targets ENEMY.
      return new ExtentionInfo
      {
        IsAvarable = true,
        Tribe = skillExtention.Tribe,
        Value = skillExtention.Value,
        Target = skillDef.Id.Contains("SLU_S") ? ExtentionTarget.SELF : ExtentionTarget.ENEMY
      };
    }
  }
}
