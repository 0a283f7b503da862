/*
 * Stores device-wide toggles (BGM, SE, battle effect, vibration, stamp, push and PvP battle
 * notifications) in user_setting.json in the common folder, shared by every user on the device.
 * The static constructor resolves the path and loads the JSON once, and a missing or broken file
 * is replaced with an empty object. Each getter reads its key through ParseJSONValue with true as
 * the default, so an unset key counts as enabled. Each setter stores the bool's ToString text
 * ("True"/"False") and rewrites the whole file at once.
 */
using SimpleJSON; // for JSON
using System; // for Exception
using UnityEngine; // for Debug


using AppModel = BraleZo.ReversiD.Models.AppModel;
using UserManager = BraleZo.ReversiD.Main.Models.UserManager;

namespace BraleZo.ReversiD.Caches
{
	public class DeviceSetting : AppCache
	{
		/// <summary>
		/// The file is named user_setting.json, but it is stored through GetDevicePersistancePath,
		/// so it is not per user.
		/// </summary>
		const string JSON_FILE_NAME = "user_setting.json";
		const string KEY_BGM = "bgm";
		const string KEY_SE = "se";
		const string KEY_BATTLE_EFFECT = "battleEffect";
		const string KEY_VIBRATION = "vibration";
		const string KEY_STAMP = "stamp";
		const string KEY_PUSH_NOTIFICATION = "push_notification";
		const string KEY_BATTLE_NOTIFICATION = "battle_notification";
		
		static string mPath;
		static JSONClass mJSON;
		
		static DeviceSetting()
		{
			mPath = GetDevicePersistancePath(JSON_FILE_NAME);
			Restore();
		}
		
		/*
		 * singletonインスタンスをclass内で外部のnamespaceからnewできるようにしておがないと
		 * UserManagerが参照できなくなってしまったので、やむをえずこのように記述しています
		 * ※ static メソッドなので new DeviceSetting(); で呼ばない限りはInstanceは生成されない
		 */
		public DeviceSetting()
		{}
		
		public static bool EnabledPushNotification
		{
			get
			{
				return ParseJSONValue<bool>(mJSON, KEY_PUSH_NOTIFICATION, true);
			}
			set
			{
				// The value is written first so that the read-back below goes through the same
				// parse as every other getter.
				mJSON[KEY_PUSH_NOTIFICATION] = value.ToString();
				
				var enabled = EnabledPushNotification;
				// Turning push off also unregisters the local notifications already scheduled on
				// UserManager, and this happens before the file is saved.
				if (!enabled)
				{
					UserManager.Instance.UnregisterLocalNotifications();
				}
				Save();
			}
		}
		
		public static bool EnabledPvPBattleNotification
		{
			get
			{
				return ParseJSONValue<bool>(mJSON, KEY_BATTLE_NOTIFICATION, true);
			}
			set
			{
				mJSON[KEY_BATTLE_NOTIFICATION] = value.ToString();
				Save();
			}
		}
		
		public static bool EnabledBGM
		{
			get
			{
				return ParseJSONValue<bool>(mJSON, KEY_BGM, true);
			}
			set
			{
				mJSON[KEY_BGM] = value.ToString();
				Save();
			}
		}
		
		public static bool EnabledSE
		{
			get
			{
				return ParseJSONValue<bool>(mJSON, KEY_SE, true);
			}
			set
			{
				mJSON[KEY_SE] = value.ToString();
				Save();
			}
		}
		
		public static bool EnabledBattleEffect
		{
			get
			{
				return ParseJSONValue<bool>(mJSON, KEY_BATTLE_EFFECT, true);
			}
			set
			{
				mJSON[KEY_BATTLE_EFFECT] = value.ToString();
				Save();
			}
		}
		
		public static bool EnabledVibration
		{
			get
			{
				return ParseJSONValue<bool>(mJSON, KEY_VIBRATION, true);
			}
			set
			{
				mJSON[KEY_VIBRATION] = value.ToString();
				Save();
			}
		}

		public static bool EnabledStamp
		{
			get
			{
				return ParseJSONValue<bool>(mJSON, KEY_STAMP, true);
			}
			set
			{
				mJSON[KEY_STAMP] = value.ToString();
				Save();
			}
		}

		public static void Reset()
		{
			Delete(mPath);
			// Only the in-memory object is reset, so every getter returns its default of true
			// until a setter saves again.
			Init();
		}
		
		static void Restore()
		{
			var data = Restore(mPath, null);
			try
			{
				if (data != null)
				{
					mJSON = JSON.Parse(data).AsObject;
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning(e);
				Debug.LogWarning("user_setting.json is broken json file.");
			}
			
			if (mJSON == null)
			{
				Init();
			}
		}
		
		static void Save()
		{
			// The full settings JSON is logged on every save.
			Debug.Log(mJSON.ToString());
			Save(mPath, mJSON.ToString());
		}
		
		static void Init()
		{
			mJSON = new JSONClass();
		}
	}
}
