namespace BraleZo.ReversiD.Common
{
    public enum SpecialCellType
    {
        /// <summary>
        /// UNKNOWN is zero, the value of an unset cell type.
        /// </summary>
        UNKNOWN,
        HEAL,
        DMG_A,
        DMG_B,
        SAVOID,
        QUESTION,
        TREASURE,
        // No special cell, as the cell kinds name it.
        NONE = UNKNOWN,
    }
}
