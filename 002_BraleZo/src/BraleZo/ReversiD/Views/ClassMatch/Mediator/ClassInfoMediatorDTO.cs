/*
 * Reads everything once from one proxy in the constructor: the class IDs before and after the
 * match, the class-up and class-down flags, and a ClassMatchRegistDTO built from the same
 * ClassMatch. The private setters keep the values fixed for outside readers.
 */
using BraleZo.ReversiD.Battles.Models.ClassMatch;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Views.ClassMatch.Mediator
{
    public class ClassInfoMediatorDTO
    {
        public ClassInfoMediatorDTO(ClassMatchRegistProxy proxy)
        {
            ClassMatchIdBefore = proxy.ClassMatch.ClassMatchRegistBefore.ClassID;
            ClassMatchIdAfter = proxy.ClassMatch.ClassMatchRegistAfter.ClassID;
            IsClassUp = proxy.IsClassUp;
            IsClassDown = proxy.IsClassDown;
            ClassMatchRegistDTO = new ClassMatchRegistDTO(proxy.ClassMatch);
        }

        public ClassMatchId ClassMatchIdBefore { get; private set; }

        public ClassMatchId ClassMatchIdAfter { get; private set; }

        public bool IsClassUp { get; private set; }

        public bool IsClassDown { get; private set; }

        public ClassMatchRegistDTO ClassMatchRegistDTO { get; private set; }
    }
}
