namespace BraleZo.ReversiD.Common
{
    public enum Tribe
    {
        /// <summary>
        /// ALL is a member with its own value, not a combination of the other tribes.
        /// </summary>
        UNKNOWN,
        GOD,
        DEMON,
        DRAGON,
        GIANT,
        ALL,
        // No tribe, as the cell kinds name it.
        NONE = UNKNOWN,
    }
}
