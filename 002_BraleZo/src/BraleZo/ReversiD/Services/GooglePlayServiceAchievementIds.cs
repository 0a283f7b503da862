/*
 * An asset listing achievement identifiers together with their names and xp strings. Every access
 * to Instance loads it again from Resources at GooglePlayService/GooglePlayServiceAchievementIds.
 * Each lookup scans the ids array for a matching identifier.
 */
using System;
using UnityEngine;
using SimpleJSON;

namespace BraleZo.ReversiD.Services {
public class GooglePlayServiceAchievementIds : ScriptableObject {
    public const string ASSET_PATH = "GooglePlayService";
    public const string ASSET_NAME = "GooglePlayServiceAchievementIds";

	[Serializable]
	public class AchievementId {
		public string identifier;
		public string name;
		public string xp;
	}
	
	public AchievementId[] ids = new AchievementId[] {
	};

	/// <summary>
	/// 順番取得
	/// </summary>
	public int GetOrder(string identifier) {
		// FindIndex gives -1 when no entry has this identifier.
		int order = Array.FindIndex(ids, id => id.identifier == identifier);
		return order;
	}

	/// <summary>
	/// Xp取得
	/// </summary>
	public string GetXp(string identifier) {
		AchievementId achievementId = Array.Find(ids, id => id.identifier == identifier);
		// Array.Find returns null for an unknown identifier, so callers must pass an identifier
		// that is present in ids.
		return achievementId.xp;
	}
	
	public static GooglePlayServiceAchievementIds Instance {
		get { 
			// Resources.Load returns null if the asset cannot be found at this path.
			GooglePlayServiceAchievementIds instance = Resources.Load<GooglePlayServiceAchievementIds>(ASSET_PATH+"/" + ASSET_NAME);
			return instance;
		}
	}
}
}
