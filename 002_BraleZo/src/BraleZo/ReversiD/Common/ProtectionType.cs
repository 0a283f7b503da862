using System;

namespace BraleZo.ReversiD.Common
{
    /// <summary>
    /// Marked Flags, yet the values are sequential 0 to 3, so ATK|SKILL equals BOTH (1|2 = 3) only
    /// because of that ordering.
    /// </summary>
    [Flags]
    public enum ProtectionType
    {
        UNKNOWN,
        /// <summary> アタック力を保護 </summary>
        ATK,
        /// <summary> スキル力を保護 </summary>
        SKILL,
        BOTH,
        // No protection, as the battle presentations name it.
        NONE = UNKNOWN,
    }
}
