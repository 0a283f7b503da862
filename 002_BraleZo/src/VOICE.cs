/// <summary>
/// Character voice cue kinds; UNKNOWN is zero, the rest count up in order.
/// </summary>
public enum VOICE
{
    UNKNOWN = 0,
    ON_DECK,
    ON_DECK_2,
    LAST_SHOOT,
    SKILL,
    COMBO,
    UNDER_50_AS_ENEMY,
    UNDER_25_AS_ENEMY,
    LOST_AS_ENEMY,
    WON_AS_ENEMY,
    FLIPPED,
    ON_BOARD
}
