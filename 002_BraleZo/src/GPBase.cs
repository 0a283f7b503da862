using System;
using UnityEngine;

/// <summary>
/// Enum for the collection types in Google Play Games.
///
/// This mirrors the values in the GooglePlayGames.collectionTypes in Google Play Games.
/// Refer to https://developers.google.com/android/reference/com/google/android/gms/games/leaderboard/LeaderboardVariant
/// for more information.
/// </summary>
public enum GPCollectionType : int
{
	GLOBAL = 0,
	FRIENDS = 1,
}

/// <summary>
/// Declared in reverse order, but explicit values keep TODAY 0, WEEK 1 and ALL_TIME 2.
/// </summary>
public enum GPBoardTimeSpan : int {
	ALL_TIME = 2,
	WEEK = 1,
	TODAY = 0,
}

/// <summary>
/// Enum for the different achievement states in Google Play Games.
///
/// This mirrors the values in the GooglePlayGames.achievementStates in Google Play Games.
/// Refer to https://developers.google.com/android/reference/com/google/android/gms/games/achievement/Achievement
/// for more information.
/// </summary>
public enum GPAchievementState : int
{
	STATE_UNLOCKED = 0,
	STATE_REVEALED = 1,
	STATE_HIDDEN = 2,
}

/// <summary>
/// Enum for the different achievement types in Google Play Games.
///
/// This mirrors the values in the GooglePlayGames.achievementTypes in Google Play Games.
/// Refer to https://developers.google.com/android/reference/com/google/android/gms/games/achievement/Achievement
/// for more information.
/// </summary>
public enum GPAchievementType : int
{
	TYPE_STANDARD = 0,
	TYPE_INCREMENTAL = 1,
}

/// <summary>
/// Numbered from 1, so 0 is no request type.
/// </summary>
public enum GPGameRequestType : int
{
	TYPE_GIFT = 1,
	TYPE_WISH = 2,
}

/// <summary>
/// Explicit values mirror Play Games status codes; numbering jumps from 7 to 14 and then to 2000.
/// </summary>
public enum GP_AppStateStatusCodes : int
{
	/** Indicates successful completion of the request. */
	 STATUS_OK = 0, 

	/** Indicates an internal error, which could not be fixed by the client.*/
	 STATUS_INTERNAL_ERROR = 1, 

	/** Indicates that a client reconnect is required, in order to fulfill the request. */
	 STATUS_CLIENT_RECONNECT_REQUIRED = 2, 

	/** Indicates a network error. Registered State data may be used. Or it may be ok to cache the operation and retry at a later time.
	 */
	 STATUS_NETWORK_ERROR_STALE_DATA = 3, 
	
	/** Indicates a network error. Registered State data may not be used and the operation cannot be cached. 
	 */
	 STATUS_NETWORK_ERROR_NO_DATA = 4, 
	
	/** Indicates a network error. Registered State data may not be used, but the operation may be retried later. 
	 */
	 STATUS_NETWORK_ERROR_OPERATION_DEFERRED = 5, 
	
	/** Indicates a network error. Registered State data may not be used, and the operation cannot be retried, because it failed in a non-transient way. A new attempt should wait until the user restarts the app, or fixes some network issue. 
	 */
	 STATUS_NETWORK_ERROR_OPERATION_FAILED = 6, 
	
	/** Indicates a client-side error, meaning a mistake in the usage of Google Play game services. This generally means there is an event in the logcat to trace the problem.
	 */
	 STATUS_DEVELOPER_ERROR = 7, 
	
	/** Indicates an interrupted operation. */
	 STATUS_INTERRUPTED = 14, 
	
	/** Indicates a timeout. */
	 STATUS_TIMEOUT = 15, 
	
	/** Attempting to write data version that is out of date
	 */
	 STATUS_WRITE_OUT_OF_DATE_VERSION = 2000, 
	
	/** Indicates that the data exceeds allowable data size for one key.
	 */
	 STATUS_WRITE_SIZE_EXCEEDED = 2001, 
	
	/** Indicates that the requested state key was not found.
	 */
	 STATUS_STATE_KEY_NOT_FOUND = 2002, 
	
	/** The number of keys referenced is beyond the max number of keys allowed.
	 */
	 STATUS_STATE_KEY_LIMIT_EXCEEDED = 2003, 
}

/// <summary>
/// Enum for the available connection states.
/// </summary>
public enum GPConnectionState : int {
	/// <summary>
	/// Implicit values from 0; later members are further along the connection path.
	/// </summary>
	STATE_UNCONFIGURED,
	STATE_DISCONNECTED,
	STATE_CONNECTING,
	STATE_CONNECTED
};

/// <summary>
/// Ordered by rising severity from 0, so a minimum log level can be compared by value.
/// </summary>
public enum GPLogLevel {
	VERBOSE,
	INFO,
	WARNING,
	ERROR,
}
