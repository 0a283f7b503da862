/// <summary>
/// Global enumerations for gacha checks, store purchases and age ranges, decks, missions, menu and
/// navigation bar styling, power-up results and material alerts, player-versus-player connection
/// and readiness, banners, tabs and user settings. Most values are implicit and start at zero, so
/// the first member is what an unset field holds, and inserting a member shifts every one after it.
/// NavigationBarTitleIcon, PurchaseAgeZone, PvPFailureReason and SakashoProductLabel set explicit
/// values instead. Three enums declare aliases that share a value with another member.
/// </summary>
public enum GachaDisableReason
{
    /// <summary>
    /// OK is zero, so an unset disable reason reads as OK.
    /// </summary>
    OK,
    MAX_BOX_SLOT,
    SHORT_STARPIECE,
    SHORT_GOLD,
}

public enum GachaType
{
    UNKNOWN,
    GOLD,
    PREMIUM,
}

public enum GoogleGender
{
    Unknown,
    Male,
    Female,
}

public enum GooglePurchaseState
{
    PURCHASED,
    CANCELED,
    REFUNDED,
}

public enum HelperRelation
{
    UNKNOWN,
    FRIEND,
    GUEST,
}

public enum HintType
{
    ALL,
    MAIN,
    BATTLE,
    PVP,
    QUEST,
}

public enum IncompleteDeckReason
{
    OK,
    EMPTY,
    SHORT_CARD,
    COST_OVER,
    RULE_VIOLATION,
    LEADER_CARD,
}

public enum InstagramPostResult
{
    RESULT_OK,
    NO_APPLICATION_INSTALLED,
    USER_CANCELLED,
    SYSTEM_VERSION_ERROR,
    INTERNAL_EXCEPTION,
}

public enum MenuHighlightTarget
{
    /// <summary>
    /// MAX is 16, the value after SHOP; a target inserted before it raises MAX.
    /// </summary>
    UNKOWN,
    POWER_UP,
    EVOLUTION,
    SALE,
    EVOITEM,
    QUEST,
    EVENT,
    PVP_CLASS_MATCH,
    PVP_COLOSSEUM,
    PVP_QUICK,
    PVP_NEAR,
    PVP_ID,
    PVP_FRIEND,
    GACHA,
    MENU,
    SHOP,
    MAX,
}

public enum MissionGroup
{
    UNKNOWN,
    BEGINNER_A,
    BEGINNER_B,
    BEGINNER_C,
    COMPLETE,
}

public enum MissionStatus
{
    UNKNOWN,
    PROGRESS,
    ACHIEVE,
    COMPLETE,
}

public enum MissionType
{
    BEGINNER,
    DAILY,
    EVENT,
    TOTAL,
}

public enum NavigationBarStyle
{
    UNKNOWN,
    BROWN,
    GREEN,
    PURPLE,
    BLUE,
    PINK,
    TEAL,
    RED,
    LIGHT_BLUE,
    // Past the base clip's frames, so NavigationBar.Style shows frame 1 for it.
    ORANGE,
}

public enum NavigationBarTitleIcon
{
    /// <summary>
    /// These values are set explicitly, so reordering members keeps them. Because of the aliases
    /// below, ToString on 5 or 15 may return either name.
    /// </summary>
    UNKNOWN = 0,
    BATTLE = 1,
    CARD_BOX = 2,
    GACHA = 3,
    MENU = 4,
    EVENT = 5,
    CLASS_MATCH = 6,
    QUEST = 7,
    SHOP = 8,
    MISSION = 9,
    GIFTBOX = 10,
    STOCKDECK = 11,
    FAVORITE = 12,
    PRACTICE = 13,
    VS_PLAYER = 14,
    VS_CPU = 15,
    // An event's quest shows the event icon; a battle against the computer (player versus
    // environment) the vs-CPU icon.
    QUEST_EVENT = EVENT,
    PVE = VS_CPU,
}

public enum PowerUpDegree
{
    UNKNOWN,
    NORMAL,
    SUCCESS,
    EXCELLENT,
    MARVELOUS,
    FAILURE,
}

public enum PowerUpMaterialStatus
{
    /// <summary>
    /// The zero value is ALERT_MAX_SKILL_RATE, not OK, so an unset status reads as an alert.
    /// </summary>
    ALERT_MAX_SKILL_RATE,
    ALERT_MAX_COMBO_SKILL_RATE,
    ALERT_MAX_SKILL,
    ALERT_MAX_COMBO_SKILL,
    USING_DECK,
    USING_HELPER,
    HAS_PLUS,
    ALREADY_OVERFLOW_HP_PLUS,
    ALREADY_OVERFLOW_ATK_PLUS,
    OVERFLOW_HP_PLUS,
    OVERFLOW_ATK_PLUS,
    // No alert (OK, AVAILABLE), and the alerts of the power-up check for all skills and for a mismatched skill fairy.
    OK,
    AVAILABLE = OK,
    /// <summary>
    /// Implicit values resume after OK (11): ALERT_MAX_ALL_SKILL is 12, ALERT_MAX_ALL_SKILL_RATE is
    /// 13 and ALERT_MISMATCH_SKILLFAIRY is 14.
    /// </summary>
    ALERT_MAX_ALL_SKILL,
    ALERT_MAX_ALL_SKILL_RATE,
    ALERT_MISMATCH_SKILLFAIRY,
}

public enum PurchaseAgeZone
{
    /// <summary>
    /// Values are sparse (-1, 0, 16, 20, 999), so they cannot serve as indexes or be stepped
    /// through by one; RANGE_1 is the zero value.
    /// </summary>
    UNKNOWN = -1,
    RANGE_1 = 0,
    RANGE_2 = 16,
    RANGE_3 = 20,
    NOT_REGISTERED = 999,
}

public enum PurchaseDisableReason
{
    /// <summary>
    /// UNKONWN is 0 and OK is 1, so an unset reason is not OK.
    /// </summary>
    UNKONWN,
    OK,
    NOT_REGISTERED_AGE_ZONE,
    INVALID_AGE_ZONE,
    OVER_MONTHLY_LIMIT,
    // The purchase check's name for the monthly limit of the age range.
    AGE_AMOUNT_OVER = OVER_MONTHLY_LIMIT,
}

public enum PvPConnectionState
{
    UNKNOWN,
    OPENED,
    AUTH_SUCCEED,
    INVITED_FROM_HOST,
    ENTERED_ROOM_AS_HOST,
    ENTERED_ROOM_AS_GEUST,
    COMEIN_GUEST,
    DISCONNECTED_OPPONENT,
    DISCONNECTED,
    SERVICE_ERROR,
    SOCKET_ERROR,
}

public enum PvPFailureReason
{
    /// <summary>
    /// Values start at 1, so an unset reason (0) matches no member.
    /// </summary>
    UNKNOWN = 1,
    TIMEOUT = 2,
    REJECTED = 3,
    EXIT_OPPONENT = 4,
    API_ERROR = 5,
}

public enum PvPReadyDisableReason
{
    OK,
    DISABLED_DEVICE_SETTING,
    INVALID_LIVE_SERVER,
    PVP_MAINTENANCE,
    LOCKED_MAIN_SCENE,
    FIRST_PLAY,
    INVALID_APP_MODE,
    BATTLE_RESTRICTION,
    IN_WEBVIEW,
    TEMP,
}

public enum PvPReadyType
{
    UNKNOWN,
    SLEEPING,
    FD,
    FL,
    FN,
    CM,
    QU,
    CS,
    CP,
    BW,
}

public enum Reason
{
    UNKNOWN,
    HAS_CELL_CHARA_BUFF,
    HAS_CELL_TRIBE,
    HAS_CELL_HEAL,
    HAS_CELL_DMG_A,
    HAS_CELL_DMG_B,
    HAS_CELL_SAVOID,
}

public enum SNSType
{
    UNKNOWN,
    LINE,
    TWITTER,
    FACEBOOK,
}

public enum SakashoProductLabel
{
    /// <summary>
    /// The explicit values are 0 and 21, and no member takes a value in between.
    /// </summary>
    STARPIECE = 0,
    SPECIAL_PACK = 21,
}

public enum SakashoProductType
{
    UNKNOWN,
    VC,
    PACK,
}

public enum SelectMenuFooterType
{
    CLOSE,
    COMPLETE,
    RESET_COMPLETE,
}

public enum StaminaRecoveryReason
{
    UNKNOWN,
    BATTLE,
}

public enum StockDeckSort
{
    /// <summary>
    /// SAVE_DATE is zero, so it is the order an unset sort field gives.
    /// </summary>
    SAVE_DATE,
    FAVORITE,
    TRIBE,
    LEADER,
    SAVED_GROUP,
    ALPHABET,
}

public enum TabContent
{
    UNKNOWN,
    CARD_BOX,
    SHOP,
    PVP_BATTLE,
    GACHA,
    MENU,
}

public enum TopBannerTransitionType
{
    NONE,
    WEBVIEW,
    BROWSER,
    TRANSITION,
}

public enum TopBannerType
{
    UNKNOWN,
    NOTICE,
    GACHA,
    TRAINING_MATCH_INCENTIVE,
    CUP,
}

public enum UserSetting
{
    UNKNOWN,
    PUSH_NOTIFICATION,
    BATTLE,
    BATTLE_EFFECT,
    BGM,
    SE,
    VIBRATION,
    STAMP,
}
