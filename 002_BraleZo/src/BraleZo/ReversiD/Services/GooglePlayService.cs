/*
 * Tracks the Google Play Games connection, unlocks per-area achievements, and keeps two sign-in
 * flags in PlayerPrefs. All achievement methods return without doing anything unless the
 * connection state is connected.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Services {
public static class GooglePlayService {
	private const string FLAG_KEY = "Sign in to Play Service";
	private const string AUTO_SIGN_IN_FLAG_KEY = "Auto sign in to Play Service";
	static GooglePlayService() {
		
	}

	public static bool IsConnected {
		get { return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED; }
	}

	/// <summary>
	/// This is the last area unlocked through this class, held only in memory.
	/// UnlockNextAreaAchievement unlocks the area after it, and ResetAllAchievements sets it back
	/// to 0.
	/// </summary>
	public static int unlockedAreaId;

	public static void UnlockAreaAchievement(int areaId) {
		if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED) {
			return;
		}
		
		// Pads the area id to two digits; for example, area 3 becomes "achievement_03".
		string id = string.Format("achievement_{0:00}", areaId);
		GooglePlayManager.instance.UnlockAchievement(id);
		unlockedAreaId = areaId;
	}

	public static void UnlockNextAreaAchievement() {
		if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED) {
			return;
		}

		int nextAreaId = unlockedAreaId + 1;
		UnlockAreaAchievement(nextAreaId);
	}

	public static void ResetAllAchievements() {
		if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED) {
			return;
		}
		
		GooglePlayManager.instance.ResetAllAchievements();
		unlockedAreaId = 0;
	}

	public static bool CheckSigninFlag() {
		var signedIn = (PlayerPrefs.HasKey(FLAG_KEY)) ? PlayerPrefs.GetInt(FLAG_KEY) : 0;
		return (signedIn == 1);
	}

	public static void UpdateSigninFlag(bool state) {
		PlayerPrefs.SetInt(FLAG_KEY, (state) ? 1 : 0);
        //ログアウト(逆状態)でフラグOFF
        if (!state){
            // Signing out writes 1 to the auto sign-in key, so CheckAutoSigninFlag returns false
            // from then on; signing in never clears it.
            PlayerPrefs.SetInt(AUTO_SIGN_IN_FLAG_KEY, 1);
        }
	}

	public static bool CheckAutoSigninFlag() {
		var signedIn = (PlayerPrefs.HasKey(AUTO_SIGN_IN_FLAG_KEY)) ? PlayerPrefs.GetInt(AUTO_SIGN_IN_FLAG_KEY) : 0;
        // The logic is inverted here: a missing key or a stored 0 both mean auto sign-in is
        // allowed.
        return (signedIn == 0);
	}
}
}
