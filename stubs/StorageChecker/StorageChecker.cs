// Stand-in for the StorageChecker native plug-in: whether the device has room for the game's downloads.
using System.IO;
using UnityEngine;

public static class StorageChecker
{
	// The room the downloads need.
	const long RequiredBytes = 200L * 1024 * 1024;

	// True when the disk that holds Application.persistentDataPath has the room free.
	public static bool CheckRemainingStorage()
	{
		var path = Path.GetFullPath(Application.persistentDataPath);
		Directory.CreateDirectory(path);
		return new DriveInfo(Path.GetPathRoot(path)).AvailableFreeSpace >= RequiredBytes;
	}

	// Tells the plug-in that the downloads are done, so it stops reserving room for them.
	public static void CompleteAllDownloadAssetBundles()
	{
	}
}
