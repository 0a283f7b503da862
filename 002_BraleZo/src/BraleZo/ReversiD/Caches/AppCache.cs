/*
 * Base for the file-backed caches: builds paths under ApplicationMain.PersistentDataPath and
 * reads, writes or deletes whole text files. Every I/O exception is logged rather than thrown, so
 * callers only ever see a fallback value or a silent no-op.
 */
using BraleZo.ReversiD.Models; // for AppModel
using System; // for Exception

using System.IO;
using UnityEngine;

namespace BraleZo.ReversiD.Caches
{
	public class AppCache : AppModel
	{
		public AppCache()
		{}

		/// <summary>
		/// For userId 42 and "a.json" this gives PersistentDataPath + "/42/a.json", so each user
		/// gets a folder of their own.
		/// </summary>
		public static string GetUserPersistancePath(UInt64 userId, string fileName)
		{
			return
				ApplicationMain.PersistentDataPath
					+ "/"
					+ userId
					+ "/"
					+ fileName;
		}

		public static string GetDevicePersistancePath(string fileName)
		{
			return
				ApplicationMain.PersistentDataPath
					+ "/common/"
					+ fileName;
		}

		public static string Restore(string path, string defaultValue)
		{
			string ret = null;
			try
			{
				if (File.Exists(path))
				{
					ret = File.ReadAllText(path);
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning(e);
			}

			// A missing file and a failed read both leave ret null, so either way the caller's
			// defaultValue comes back.
			ret = (ret != null) ? ret : defaultValue;

			return ret;
		}

		public static void Save(string path, string data)
		{
			try
			{
				// File.WriteAllText does not create missing folders, so the user or "common"
				// folder is created first.
				string directory = Path.GetDirectoryName(path);
				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}
				
				File.WriteAllText(path, data);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}

		public static void Delete(string path)
		{
			try
			{
				File.Delete(path);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}
	}
}
