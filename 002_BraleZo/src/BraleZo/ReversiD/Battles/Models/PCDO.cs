/*
 * A plain value that describes one change to a player card: a key, a value, the skill behind it
 * and a protection type. The factory checks the type before building it.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// Player Card Definition Object
    /// プレイヤーカード能力定義オブジェクト
    /// プレイヤャーカードを改変する際のバリューオブジェクト
    /// </summary>
    public struct PCDO
    {
        /// 属性キー
        public string Key { get; set; }
        /// 属性値
        public float Value { get; set; }
        /// 能力
        public ISkill Skill { get; set; }
        /// 保護種別
        public ProtectionType Type { get; set; }
    }

    public static class PCDOFactory
    {
        /// <remarks>ProtectionTypeがUNKNOWNまたはBOTHだった場合は、例外を投げる</remarks>
        public static PCDO Create(string key, float value, ISkill skill, ProtectionType type)
        {
            if (type == ProtectionType.UNKNOWN)
            {
                throw new Exception("typeがUNKNOWNです");
            }
            if (type == ProtectionType.BOTH)
            {
                throw new Exception("BOTHは生成できません. ATKとSKILLに分解してください.");
            }
            // Only types other than UNKNOWN and BOTH get this far, so each value carries exactly
            // one protection kind. A BOTH effect has to be built as two values, one for ATK and
            // one for SKILL.
            return new PCDO() { Key = key, Value = value, Skill = skill, Type = type };
        }
    }
}
