/*
 * Logs the realtime seconds since the last Reset or Dump, then restarts the measurement from now.
 */
using UnityEngine;

public static class TimeStamp
{
	static float time;
	public static void Reset() { time = Time.realtimeSinceStartup; }
	public static void Dump(string label)
	{
		float dumpTime = Time.realtimeSinceStartup;
		Debug.Log(string.Format("[Time] {0} <<{1}>>", label, dumpTime - time));
		time = dumpTime;
	}
}
