/// <summary>
/// Enumerations for games activity results, invitations, quest sort and states, real-time room
/// messages, participants and rooms, and turn-based match status and order. Where no value is set,
/// members count up from zero.
/// </summary>
public enum GP_GamesActivityResultCodes
{
    /// <summary>
    /// RESULT_OK is -1 and RESULT_CANCELED is 0, so an unset result code reads as canceled, not OK.
    /// </summary>
    RESULT_OK = -1,
    RESULT_CANCELED = 0,
    RESULT_FIRST_USER = 1,
    RESULT_RECONNECT_REQUIRED = 10001,
    RESULT_SIGN_IN_FAILED = 10002,
    RESULT_LICENSE_FAILED = 10003,
    RESULT_APP_MISCONFIGURED = 10004,
    RESULT_LEFT_ROOM = 10005,
    RESULT_NETWORK_FAILURE = 10006,
    RESULT_SEND_REQUEST_FAILED = 10007,
    RESULT_INVALID_ROOM = 10008,
}

public enum GP_InvitationType
{
    INVITATION_TYPE_REAL_TIME,
    INVITATION_TYPE_TURN_BASED,
}

public enum GP_QuestSortOrder
{
    SORT_ORDER_RECENTLY_UPDATED_FIRST,
    SORT_ORDER_ENDING_SOON_FIRST,
}

public enum GP_QuestState
{
    /// <summary>
    /// Values start at 1, so 0, the value of an unset field, names no state.
    /// </summary>
    STATE_UPCOMING = 1,
    STATE_OPEN = 2,
    STATE_ACCEPTED = 3,
    STATE_COMPLETED = 4,
    STATE_EXPIRED = 5,
    STATE_FAILED = 6,
}

public enum GP_RTM_MessageType
{
    /// <summary>
    /// Reliable and RELIABLE are both 0, and Unreliable and UNRELIABLE are both 1, so a cast
    /// between the two enums maps each member to its namesake.
    /// </summary>
    Reliable,
    Unreliable,
}

public enum GP_RTM_PackageType
{
    RELIABLE,
    UNRELIABLE,
}

public enum GP_RTM_ParticipantStatus
{
    STATUS_NOT_INVITED_YET,
    STATUS_INVITED,
    STATUS_JOINED,
    STATUS_DECLINED,
    STATUS_LEFT,
    STATUS_FINISHED,
    STATUS_UNRESPONSIVE,
}

public enum GP_RTM_RoomStatus
{
    ROOM_VARIANT_DEFAULT = -1,
    ROOM_STATUS_INVITING = 0,
    ROOM_STATUS_AUTO_MATCHING = 1,
    ROOM_STATUS_CONNECTING = 2,
    ROOM_STATUS_ACTIVE = 3,
}

public enum GP_TBM_MatchStatus
{
    MATCH_STATUS_AUTO_MATCHING,
    MATCH_STATUS_ACTIVE,
    MATCH_STATUS_COMPLETE,
    MATCH_STATUS_EXPIRED,
    MATCH_STATUS_CANCELED,
}

public enum GP_TBM_MatchTurnStatus
{
    MATCH_TURN_STATUS_INVITED,
    MATCH_TURN_STATUS_MY_TURN,
    MATCH_TURN_STATUS_THEIR_TURN,
    MATCH_TURN_STATUS_COMPLETE,
}

public enum GP_TBM_MatchesSortOrder
{
    SORT_ORDER_MOST_RECENT_FIRST,
    SORT_ORDER_SOCIAL_AGGREGATION,
}
