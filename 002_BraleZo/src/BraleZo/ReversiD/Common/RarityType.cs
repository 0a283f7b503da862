namespace BraleZo.ReversiD.Common
{
    public enum RarityType
    {
        /// <summary>
        /// Sequential implicit values; S is 7 and S_plus is 8, so reordering changes both.
        /// </summary>
        UNKNOWN,
        /// <summary> ※使われていない </summary>
        C,
        /// <summary> ※使われていない </summary>
        C_plus,
        /// <summary> ※使われていない </summary>
        B,
        /// <summary> ※使われていない </summary>
        B_plus,
        /// <summary> A※使われていない </summary>
        A,
        /// <summary> ※使われていない </summary>
        A_plus,
        /// <summary> S [下位] </summary>
        S,
        /// <summary> S [上位] </summary>
        S_plus,
        // The A rank, as the power-up check names it.
        A_RANK = A,
    }
}
