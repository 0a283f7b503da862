/*
 * Flags enum: BLACK is 1 and WHITE is 2, so BOTH (3) equals BLACK | WHITE.
 */
using System;

namespace BraleZo.ReversiD.Common
{
    [Flags]
    public enum Region
    {
        UNKNOWN,
        BLACK,
        WHITE,
        BOTH
    }
}
