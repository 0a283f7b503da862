/*
 * Chat categories: a recent list, plus greeting, positive, negative and special groups.
 */
namespace BraleZo.ReversiD.Chat
{
    public enum ChatCategory
    {
        UNKNOWN,
        RECENT,
        HELLO,
        POSITIVE,
        NEGATIVE,
        SPECIAL
    }
}
