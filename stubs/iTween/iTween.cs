// Stand-in for iTween, the tweening library: MoveTo moves a GameObject's position to the x, y, z given in
// its Hash over "time" seconds (after "delay"), run over the frames of the UnityEngine stand-in.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
	}

	Vector3 mFrom;
	Vector3 mTo;
	float mTime;
	float mDelay;
	float mElapsed;
	bool mStarted;
	Hashtable mArgs;

	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		var tween = target.AddComponent<iTween>();
		tween.mArgs = args;
		tween.mTime = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		tween.mDelay = args.ContainsKey("delay") ? System.Convert.ToSingle(args["delay"]) : 0f;
	}

	void Update()
	{
		if (mDelay > 0f)
		{
			mDelay -= Time.deltaTime;
			return;
		}
		if (!mStarted)
		{
			// The end takes each axis that the hash names; the others stay where they are.
			mStarted = true;
			mFrom = mTo = transform.position;
			if (mArgs.ContainsKey("x")) mTo.x = System.Convert.ToSingle(mArgs["x"]);
			if (mArgs.ContainsKey("y")) mTo.y = System.Convert.ToSingle(mArgs["y"]);
			if (mArgs.ContainsKey("z")) mTo.z = System.Convert.ToSingle(mArgs["z"]);
		}
		mElapsed += Time.deltaTime;
		float t = mTime <= 0f ? 1f : Mathf.Clamp01(mElapsed / mTime);
		transform.position = mFrom + (mTo - mFrom) * t;
		if (t >= 1f) Destroy(this);
	}
}
