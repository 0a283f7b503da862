/*
 * Counts how often each skill, keyed by a unique id, has fired, and reports the counts back as
 * strings. Primary activations and combo activations are kept in separate tables. One shared
 * instance is made by the static constructor. Nothing is counted until IsRecording is set true,
 * and Reset empties both tables without changing that flag.
 */
using System.Collections.Generic;
using System.Linq;

namespace BraleZo.ReversiD.Skills
{
    public class SkillRecords
    {
        public static SkillRecords Instance { get; private set; }
        private readonly Dictionary<string, int> _records_skill;
        private readonly Dictionary<string, int> _records_combo;

        private SkillRecords()
        {
            _records_skill = new Dictionary<string, int>();
            _records_combo = new Dictionary<string, int>();
        }

        static SkillRecords()
        {
            Instance = new SkillRecords();
        }

        public bool IsRecording { get; set; }

        public void Reset()
        {
            _records_skill.Clear();
            _records_combo.Clear();
        }

        /// <summary>
        /// スキルid、フラグは主能力彼主か否か 
        /// </summary>
        public void Record(string skillUqId, string skillId, bool isPrimary)
        {
            if (!IsRecording) return;
            // isPrimary true counts into the skill table and false into the combo table; the first
            // hit for an id adds it with a count of 1.
            var recordsTarget = isPrimary ? _records_skill : _records_combo;
            
            if (recordsTarget.ContainsKey(skillUqId))
            {
                recordsTarget[skillUqId] = recordsTarget[skillUqId] + 1;
            }
            else
            {
                recordsTarget.Add(skillUqId, 1);
            }
        }

        /// <summary>
        /// Returns two lists aligned with the input order: index 0 holds skill counts and index 1
        /// holds combo counts. Example: with ids a and b, where a was recorded as primary twice and
        /// b as combo once, the result is [["2","0"],["0","1"]].
        /// </summary>
        public List<List<string>> InvokedTimes(IEnumerable<string> skillUqIds)
        {
            var doActiveTimesList_Skill = skillUqIds.Select<string, string>(uqid => InvokeTime_Skill(uqid)).ToList();
            var doActiveTimesList_Combo = skillUqIds.Select<string, string>(uqid => InvokeTime_Combo(uqid)).ToList();
            var ret = new List<List<string>>();
            ret.Add(doActiveTimesList_Skill);
            ret.Add(doActiveTimesList_Combo);
            return ret;
        }

        public string InvokeTime_Skill(string uqid)
        {
            return InvokeTime(_records_skill,uqid, "skill");
        }

        public string InvokeTime_Combo(string uqid)
        {
            return InvokeTime(_records_combo, uqid, "combo");
        }

        private static string InvokeTime(Dictionary<string, int> record, string uqid, string label)
        {
            // An id that was never recorded reports "0" instead of failing.
            if (!record.ContainsKey(uqid))
            {
                return "0";
            }
            var invokeTime = record[uqid];
            return invokeTime.ToString();
        }
    }
}
