/*
 * Tracks the protection and counter effects that skills place on a battle side and turns them into
 * damage factors. AddCounterDMGToSelf and AddProtectionToOpponent derive a key and an ATK or SKILL
 * type for each skill and store entries in the active list. Value queries then combine the active
 * entries per region, multiplying protections and summing counters. Resets and removals only
 * shrink the active list, while a second list keeps the first entry per key so its value can still
 * be read later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using Newtonsoft.Json;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
  public class ProtectionCounterModel
  {
    /// <summary>
    /// Entries are added here only when their key is new, and nothing here removes them, so the
    /// first value registered for a key stays readable.
    /// </summary>
    public List<PCDO> ProtectionCounters_Consistent { get; private set; }

    [JsonProperty]
    List<PCDO> _protectionCounters;
    /// <summary>
    /// Keys waiting for DoLazyRemoving; while a key is listed, dead-skill pruning leaves its
    /// entries in place.
    /// </summary>
    [JsonProperty]
    List<string> _invokedFlipSkills = new List<string>();

    public ProtectionCounterModel()
    {
      _protectionCounters = new List<PCDO>();
      ProtectionCounters_Consistent = new List<PCDO>();
    }

    /// <summary>
    /// Stores the given lists without copying them, so a null argument leaves that field null.
    /// </summary>
    [JsonConstructor]
    public ProtectionCounterModel(List<PCDO> protectionCounters, List<PCDO> protectionCounters_Consistent, List<string> invokedFlipSkills)
    {
      _protectionCounters = protectionCounters;
      ProtectionCounters_Consistent = protectionCounters_Consistent;
      _invokedFlipSkills = invokedFlipSkills;
    }

    // PC effect common 
    public float GetProtectionValue(Region region, ProtectionType type, bool isSimulatiton)
    {
      return GetValueInternal(region, SkillType.PROTECTION, type, isSimulatiton);
    }

    float GetCounterValue(Region region, ProtectionType type, bool isSimulatiton)
    {
      return GetValueInternal(region, SkillType.COUNTER, type, isSimulatiton);
    }

    /// <summary>
    /// With no matching entry the result is neutral: 1.0 for protection and 0.0 for counter.
    /// Several matches are multiplied for protection and summed for counter, e.g. protections 0.5
    /// and 0.8 give 0.4, and counters 0.2 and 0.3 give 0.5.
    /// </summary>
    float GetValueInternal(Region region, SkillType sType, ProtectionType type, bool isSimulatiton)
    {
      var values = (from pcdo in _protectionCounters
                    where pcdo.Skill.Type == sType
                    where pcdo.Skill.Region == region
                    where pcdo.Type == type
                    select pcdo.Value).ToList();
      var total =
        values.Count == 0
        ? sType == SkillType.PROTECTION ? 1.0f : 0.0f
        : values.Count == 1
        ? values[0]
        : values.Aggregate((a, b) => sType == SkillType.PROTECTION ? a * b : a + b);
      return total;
    }

    // Counter normal
    public int GetTotalCounterDamage(Region region, int atk_withProtection, int skillDmg_withProtection, bool isPenetrating, bool isSimulation)
    {
      var physicalDamage = isPenetrating ? 0.0f : GetTotalPhysicalCounterValue(region, isSimulation) * atk_withProtection;
      // The two parts are rounded separately before adding, and a penetrating hit gets no physical
      // part. Example: 0.3 × atk 100 gives 30, plus 0.5 × skill damage 42 gives 21, for 51.
      return Mathf.RoundToInt(physicalDamage) + Mathf.RoundToInt(GetTotalSkillCounterValue(region, isSimulation) * skillDmg_withProtection);
    }
    public float GetTotalSkillProtectionValue(Region region, bool isSimulation)
    {
      return GetProtectionValue(region, ProtectionType.SKILL, isSimulation);
    }
    public float GetTotalPhysicalCounterValue(Region region, bool isSimulation)
    {
      return GetCounterValue(region, ProtectionType.ATK, isSimulation);
    }
    public float GetTotalSkillCounterValue(Region region, bool isSimulation)
    {
      return GetCounterValue(region, ProtectionType.SKILL, isSimulation);
    }

    /// <summary>
    /// Reads the consistent list, so the value is still found after resets have cleared the active
    /// entry. Unregistered keys log an error and yield 0.
    /// </summary>
    public float GetProtectionOrCounterValue(ISkill skill)
    {
      var key = GetKey(skill);
      if (CheckDuplicate(ProtectionCounters_Consistent, key))
      {
        return ProtectionCounters_Consistent.First((cpdo) => cpdo.Key == key).Value;
      }
      else
      {
        Debug.LogError($"{skill} の防御やカウンター値は登録されてない");
        return 0.0f;
      }
    }
    /// <summary>
    /// Matches only the id and primary flag, so an active entry of any skill type or protection
    /// type counts.
    /// </summary>
    public bool HasActiveCounter(ISkill skill)
    {
      return _protectionCounters.Any((pcdo) => (pcdo.Skill.UqId == skill.UqId && pcdo.Skill.IsPrimary == skill.IsPrimary));
    }

    /// <summary>
    /// The caller's value is stored unclamped; an already active key is skipped, so a repeat call
    /// neither stacks nor updates the value.
    /// </summary>
    public void AddCounterDMGToSelf(ISkill skill, float counterValue, bool isSimulation)
    {
      if (skill.Type != SkillType.COUNTER)
      {
        return;
      }
      var key = GetKey(skill);
      if (CheckDuplicate(_protectionCounters, key))
        return;
      var type = GetPCType(skill);
      if (type == ProtectionType.UNKNOWN)
      {
        Debug.LogError("unknown type. 'method : ByTotalDamaged | BySkillDamaged | ByPhysicalDamaged'");
        return;
      }
      Register(skill, key, type, counterValue, isSimulation);
    }

    /// <summary>
    /// The value comes from the skill's method and is clamped to 0..1, so 1.3 becomes 1.0 and
    /// multiplied protections stay within 0..1.
    /// </summary>
    public void AddProtectionToOpponent(ISkill skill, bool isSimulation)
    {
      if (skill.Type != SkillType.PROTECTION)
      {
        return;
      }
      var key = GetKey(skill);
      if (CheckDuplicate(_protectionCounters, key))
        return;
      var type = GetPCType(skill);
      if (type == ProtectionType.UNKNOWN)
      {
        Debug.LogError("unknown type. 'method : ByTotalDamaged | BySkillDamaged | ByPhysicalDamaged'");
        return;
      }
      var value = Mathf.Clamp(skill.Method.Value(), 0.0f, 1.0f);
      Register(skill, key, type, value, isSimulation);
    }

    ProtectionType GetPCType(ISkill skill)
    {
      return skill.Method is ByTotalDamaged
          ? ProtectionType.BOTH
          : skill.Method is BySkillDamaged
          ? ProtectionType.SKILL
          : skill.Method is ByPhysicalDamaged
          ? ProtectionType.ATK
          : ProtectionType.UNKNOWN;
    }

    bool CheckDuplicate(List<PCDO> collection, string key)
    {
      return collection.Any((pcdo) => pcdo.Key == key);
    }

    // 万能関数
    void Register(ISkill skill, string key, ProtectionType type, float pcvalue, bool isSimulation)
    {
      // BOTH itself is never stored: it becomes ATK and SKILL entries with the same key and value,
      // so one duplicate check or removal covers both.
      if (type == ProtectionType.BOTH)
      {
        var atkPcdo = PCDOFactory.Create(key, pcvalue, skill, ProtectionType.ATK);
        var skillPcdo = PCDOFactory.Create(key, pcvalue, skill, ProtectionType.SKILL);
        Register_Internal(atkPcdo, skillPcdo);
      }
      else
      {
        var pcdo = PCDOFactory.Create(key, pcvalue, skill, type);
        Register_Internal(pcdo);
      }
    }

    /// <summary>
    /// A key already present in the consistent list is not added there again, so its earlier value
    /// is never overwritten.
    /// </summary>
    void Register_Internal(PCDO pcdo)
    {
      _protectionCounters.Add(pcdo);
      if (!CheckDuplicate(ProtectionCounters_Consistent, pcdo.Key))
      {
        ProtectionCounters_Consistent.Add(pcdo);
      }
    }
    void Register_Internal(PCDO pcdo_atk, PCDO pcdo_skill)
    {
      if (pcdo_atk.Key != pcdo_skill.Key) { throw new Exception("keyが違います"); }
      _protectionCounters.Add(pcdo_atk);
      _protectionCounters.Add(pcdo_skill);
      if (!CheckDuplicate(ProtectionCounters_Consistent, pcdo_atk.Key))
      {
        ProtectionCounters_Consistent.Add(pcdo_atk);
        ProtectionCounters_Consistent.Add(pcdo_skill);
      }
    }

    /// <summary>
    /// Id and primary flag are joined without a separator. Counter keys also append the protection
    /// type from SkillUtils, so one skill's counters can get distinct keys.
    /// </summary>
    static string GetKey(ISkill skill)
    {
      var key = skill.Type != SkillType.COUNTER
          ? $"{skill.UqId}{skill.IsPrimary}"
          : $"{skill.UqId}{skill.IsPrimary}{SkillUtils.GetProtectionType(skill.SkillDef)}";
      return key;
    }

    /// <summary>
    /// Register stores only ATK or SKILL entries, so the two resets together clear every entry of
    /// the region. Region BOTH clears all regions.
    /// </summary>
    public void ResetAll(Region region, bool isSimulation)
    {
      ResetPhysicalCounter(region, isSimulation);
      ResetSkillCounter(region, isSimulation);
    }

    /// <summary>
    /// Drops ATK entries of the given region, or of every region for BOTH, for protections and
    /// counters alike.
    /// </summary>
    public void ResetPhysicalCounter(Region region, bool isSimulation)
    {
      // + 物理属性の解除
      _protectionCounters = (from pcdo in _protectionCounters
                             where !(region == Region.BOTH || pcdo.Skill.Region == region) || pcdo.Type == ProtectionType.SKILL
                             select pcdo).ToList();
    }

    public void ResetSkillCounter(Region region, bool isSimulation)
    {
      // Removes non-ATK entries of the given region (every region when region is BOTH); entries
      // of the other region are kept.
      _protectionCounters = (from pcdo in _protectionCounters
                             where !(region == Region.BOTH || pcdo.Skill.Region == region) || pcdo.Type == ProtectionType.ATK
                             select pcdo).ToList();
    }

    /// <summary>
    /// Prunes entries of dead skills except keys pending lazy removal, so RegistAsLazyRemoving must
    /// run first for the deferral to apply.
    /// </summary>
    public void UpdateProtectionCounterValue(bool isSimulation)
    {
      var targetList = (from pcdo in _protectionCounters where (pcdo.Skill.IsDead && !_invokedFlipSkills.Contains(pcdo.Key)) select pcdo).ToList();
      targetList.ForEach((pcdo) => _protectionCounters.Remove(pcdo));
    }

    /// <summary>
    /// Removes the entries of pending keys whether or not their skill is dead, then empties the
    /// list so later deaths are pruned normally.
    /// </summary>
    public void DoLazyRemoving(bool isSimulation)
    {
      var targetList = (from pcdo in _protectionCounters where _invokedFlipSkills.Contains(pcdo.Key) select pcdo).ToList();
      targetList.ForEach((pcdo) => _protectionCounters.Remove(pcdo));
      _invokedFlipSkills.Clear();
    }

    public void RegistAsLazyRemoving(ISkill skill, bool isSimulation)
    {
      if (skill.Type != SkillType.PROTECTION && skill.Type != SkillType.COUNTER)
      {
        return;
      }
      var key = GetKey(skill);
      _invokedFlipSkills.Add(key);
    }

    /// <summary>
    /// The clone gets new lists holding the same entries, so adding or removing in one model leaves
    /// the other alone. Pending lazy-removal keys are not copied and start empty.
    /// </summary>
    public ProtectionCounterModel Clone()
    {
      var model = new ProtectionCounterModel();
      model._protectionCounters = new List<PCDO>(_protectionCounters);
      model.ProtectionCounters_Consistent = new List<PCDO>(ProtectionCounters_Consistent);
      return model;
    }
  }
}
