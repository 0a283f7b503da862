/*
 * Kinds of PvP match, with UNKNOWN as the zero default value.
 */
namespace BraleZo.ReversiD.Common
{
    public enum PvPType
    {
        UNKNOWN,
        VS_FRIEND,
        CLASS_MATCH,
        QUICK,
        COLOSSEUM,
        CUP,
        /// <summary> クリア済みクエスト </summary>
        BW,
    }
}
