/*
 * General message kinds: cup, social link, bonus, with UNKNOWN as the first value.
 */
namespace BraleZo.ReversiD.Common
{
    public enum GeneralMessageType
    {
        UNKNOWN,
        CUP,
        SNS_LINK,
        BONUS
    }
}
