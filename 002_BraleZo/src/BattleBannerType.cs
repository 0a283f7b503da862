/// <summary>
/// Categories of battle banner: event, notice, gacha, match incentives, colosseum and cup.
/// </summary>
public enum BattleBannerType
{
    UNKNOWN,
    EVENT,
    NOTICE,
    GACHA,
    TRAINING_MATCH_INCENTIVE,
    CLASS_MATCH_INCENTIVE,
    COLOSSEUM,
    CUP
}
