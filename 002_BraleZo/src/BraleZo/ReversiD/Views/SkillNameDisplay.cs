/*
 * Holds a skill id for display, defaulting to "empty", and passes null to the Display base.
 */
using UnityEngine;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Views {
    public class SkillNameDisplay : Display {
        public string SkillId { get; private set; }

        public SkillNameDisplay(string skillId = "empty"): base(null) {
            this.SkillId = skillId;
        }
    }
}
