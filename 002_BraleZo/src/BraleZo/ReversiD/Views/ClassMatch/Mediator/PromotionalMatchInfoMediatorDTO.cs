/*
 * Gathers, once from a proxy, the same class IDs, flags and ClassMatchRegistDTO that
 * ClassInfoMediatorDTO holds. It adds the promotional battle state before the match and in the
 * result, and whether the series has ended and was cleared.
 */
using BraleZo.ReversiD.Battles.Models.ClassMatch;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Views.ClassMatch.Mediator
{
    public class PromotionalMatchInfoMediatorDTO
    {
        public PromotionalMatchInfoMediatorDTO(ClassMatchRegistProxy proxy)
        {
            ClassMatchIdBefore = proxy.ClassMatch.ClassMatchRegistBefore.ClassID;
            ClassMatchIdAfter = proxy.ClassMatch.ClassMatchRegistAfter.ClassID;
            IsClassUp = proxy.IsClassUp;
            IsClassDown = proxy.IsClassDown;
            ClassMatchRegistDTO = new ClassMatchRegistDTO(proxy.ClassMatch);
            // The before state comes from ClassMatchRegistBefore and the result state from
            // ClassMatchRegistResult, not from ClassMatchRegistAfter, which only supplies the
            // class ID. PromotionalBattleDTO later takes counts from the before state and progress
            // pairs from both.
            PromotionalBattleBefore = proxy.ClassMatch.ClassMatchRegistBefore.PromotionalBattle;
            PromotionalBattleResult = proxy.ClassMatch.ClassMatchRegistResult.PromotionalBattle;
            IsPromotionalMatchEnd = proxy.ClassMatch.IsPromotionalMatchEnd;
            IsPromotionalMatchClear = proxy.ClassMatch.IsPromotionalMatchClear;
        }

        public PromotionalBattleVO PromotionalBattleBefore { get; private set; }

        public PromotionalBattleVO PromotionalBattleResult { get; private set; }

        public bool IsPromotionalMatchEnd { get; private set; }

        public bool IsPromotionalMatchClear { get; private set; }

        public ClassMatchId ClassMatchIdBefore { get; private set; }

        public ClassMatchId ClassMatchIdAfter { get; private set; }

        public bool IsClassUp { get; private set; }

        public bool IsClassDown { get; private set; }

        public ClassMatchRegistDTO ClassMatchRegistDTO { get; private set; }

        /// <summary>
        /// Formats all nine properties into one string, rendering each non-bool value through its
        /// own ToString.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[PromotionalMatchInfoMediatorDTO: PromotionalBattleBefore={0}, PromotionalBattleResult={1}, IsPromotionalMatchEnd={2}, IsPromotionalMatchClear={3}, ClassMatchIdBefore={4}, ClassMatchIdAfter={5}, IsClassUp={6}, IsClassDown={7}, ClassMatchRegistDTO={8}]", PromotionalBattleBefore, PromotionalBattleResult, IsPromotionalMatchEnd, IsPromotionalMatchClear, ClassMatchIdBefore, ClassMatchIdAfter, IsClassUp, IsClassDown, ClassMatchRegistDTO);
        }
    }
}
