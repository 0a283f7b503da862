/*
 * Ad banner size codes set explicitly from 1 to 5, so this enum's zero default matches no named
 * size.
 */
using UnityEngine;
/*
 * http://developer.android.com/reference/com/google/android/gms/ads/AdSize.html#FULL_BANNER
 * http://developer.android.com/reference/com/google/android/gms/ads/AdSize.html#LEADERBOARD
 * http://developer.android.com/reference/com/google/android/gms/ads/AdSize.html#MEDIUM_RECTANGLE
 */
public enum GADBannerSize
{
	BANNER				= 1,
	SMART_BANNER		= 2,
	FULL_BANNER			= 3,
	LEADERBOARD			= 4,
	MEDIUM_RECTANGLE	= 5,
};
