/*
 * Persists card sort choices as string pairs in one JSON object, in card_sort.json in the
 * device-wide folder. The static constructor resolves the path and loads the file before first
 * use. Each changed Set rewrites the whole file.
 */
using SimpleJSON; // for JSON
using System; // for Exception
using UnityEngine; // for Debug


namespace BraleZo.ReversiD.Caches
{
	public class CardSortCache : AppCache
	{
		const string JSON_FILE_NAME = "card_sort.json";
		static string mPath;
		static JSONClass mJSON;
		
		static CardSortCache()
		{
			mPath = GetDevicePersistancePath(JSON_FILE_NAME);
			Restore();
		}
		
		/*
		 * singletonインスタンスをclass内で外部のnamespaceからnewできるようにしておがないと
		 * UserManagerが参照できなくなってしまったので、やむをえずこのように記述しています
		 * ※ static メソッドなので new CardSortCache(); で呼ばない限りはInstanceは生成されない
		 */
		public CardSortCache()
		{ }
		
		public static void Set(string key, string value)
		{
			if (mJSON == null || key == null || value == null) return;
			// An unchanged value returns early, so repeated identical Sets cause no disk write.
			if (mJSON[key].Value == value) return;
			
			mJSON[key] = value;
			Save();
		}
		
		public static string Get(string key)
		{
			if (mJSON == null) return string.Empty;
			
			JSONNode node = mJSON[key];
			if (node == null) return string.Empty;
			
			return (string)node;
		}
		
		public static void Reset()
		{
			// Deletes the file and starts over with an empty in-memory object. Nothing is written
			// until the next changed Set.
			Delete(mPath);
			Init();
		}
		
		static void Restore()
		{
			var data = Restore(mPath, null);
			try
			{
				if (data != null)
				{
					// AsObject yields null when the root is not an object, and that case falls
					// through to Init below.
					mJSON = JSON.Parse(data).AsObject;
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning(e);
				Debug.LogWarning("card_sort.json is broken json file.");
			}
			
			// Covers a missing file, broken JSON and a non-object root, so mJSON is always
			// non-null after the static constructor.
			if (mJSON == null)
			{
				Init();
			}
		}
		
		static void Save()
		{
			Save(mPath, mJSON.ToString());
		}
		
		static void Init()
		{
			mJSON = new JSONClass();
		}
	}
}
