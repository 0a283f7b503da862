// Stand-in for Stan's Assets' Android Native plugin (its singleton base, Google Play Games sign-in and
// achievements, and Android local notifications); the plugin's enums (GPConnectionState, GPAchievementState)
// stand in the project (002_BraleZo/src/GPBase.cs).
// Google Play Games is a sign-in service, not rebuilt: nobody is signed in, a connection attempt comes back
// failed, and achievements can't be loaded. Local notifications are kept in a list; nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T sInstance;
	static bool sDestroyed;

	public static T instance
	{
		get
		{
			if (sInstance == null)
			{
				var go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				sInstance = go.AddComponent<T>();
				sDestroyed = false;
			}
			return sInstance;
		}
	}

	public static bool IsDestroyed { get { return sDestroyed; } }

	protected virtual void OnDestroy()
	{
		sDestroyed = true;
		sInstance = null;
	}
}

public class GooglePlayConnectionResult
{
	public bool IsSuccess { get; private set; }

	public GooglePlayConnectionResult(bool isSuccess)
	{
		IsSuccess = isSuccess;
	}
}

public class GooglePlayResult
{
	public bool isSuccess { get; private set; }

	public GooglePlayResult(bool isSuccess)
	{
		this.isSuccess = isSuccess;
	}
}

public class GPAchievement
{
	public string id;
	public string name;
	public string description;
	public GPAchievementState state;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static event Action ActionPlayerConnected;
	public static event Action ActionPlayerDisconnected;
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	public static GPConnectionState state { get; private set; }

	static GooglePlayConnection()
	{
		state = GPConnectionState.STATE_DISCONNECTED;
	}

	// The sign-in does not go through: the player stays disconnected.
	public void connect()
	{
		if (ActionConnectionResultReceived != null) ActionConnectionResultReceived(new GooglePlayConnectionResult(false));
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public static event Action<GooglePlayResult> ActionAchievementsLoaded;

	readonly Dictionary<string, GPAchievement> mAchievements = new Dictionary<string, GPAchievement>();

	public Dictionary<string, GPAchievement> achievements { get { return mAchievements; } }

	// Not signed in, so there is nothing to load.
	public void LoadAchievements()
	{
		if (ActionAchievementsLoaded != null) ActionAchievementsLoaded(new GooglePlayResult(false));
	}

	public void ShowAchievementsUI()
	{
	}

	public void UnlockAchievement(string achievementId)
	{
	}

	public void ResetAllAchievements()
	{
	}
}

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
	readonly List<int> mScheduled = new List<int>();
	int mLastId;

	// Returns the new notification's id.
	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		mLastId++;
		mScheduled.Add(mLastId);
		return mLastId;
	}

	public void CancelLocalNotification(int id, bool clearFromPrefs)
	{
		mScheduled.Remove(id);
	}

	public void CancelAllLocalNotifications()
	{
		mScheduled.Clear();
	}
}
