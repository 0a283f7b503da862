/*
 * Holds a pair of promotional battle results, before and after, and uses Target to flag whether
 * the two differ.
 */
using BraleZo.ReversiD.Battles.Models.ClassMatch;

namespace BraleZo.ReversiD.Views.ClassMatch
{
    public class ProgressVO
    {
        public ProgressVO (PromotionalBattleResult before, PromotionalBattleResult after)
        {
            ResultBefore = before;
            ResultAfter = after;
            // Target is true whenever != reports the before and after results as different.
            Target = before != after;
        }

        public PromotionalBattleResult ResultBefore {
            get;
            private set;
        }

        public PromotionalBattleResult ResultAfter {
            get;
            private set;
        }

        public bool Target {
            get;
            private set;
        }
    }
}
