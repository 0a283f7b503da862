/*
 * Gives each card category an explicit number; UNKNOWN, zero, is also what an unset CardType field
 * holds.
 */
namespace BraleZo.ReversiD.Common
{
    // 必要時にはColosseumCardTypeEnum.csも同様に更新。
    public enum CardType
    {
        UNKNOWN = 0,    // プレゼントカード用。
        ENFORCE = 1,
        FIGHTER = 2,
        LEADER = 3,
        TRAINER = 4,
        EAST = 5,
        HEAVEN = 6,
        HELL = 7,
        BEAST = 8
    }
}
