/*
 * Kinds of result message, such as class match, cup or purchase.
 */
namespace BraleZo.ReversiD.Common
{
    public enum ResultMessageType
    {
        UNKNOWN,
        CLASS_MATCH,
        CUP,
        SNS_LINK,
        BONUS,
        PURCHASE,
        BWMATCH,
    }
}
