/*
 * Holds inspector-set curves with durations and finds them by name.
 */
using System;
using UnityEngine;

public class AnimationCurves : MonoBehaviour
{
	public CurveAndDuration[] Curves;

	public CurveAndDuration GetCurve(string name)
	{
		// Returns the first match, or null if none.
		return Array.Find(Curves, (CurveAndDuration c) => c.name == name);
	}
}

[Serializable]
public class CurveAndDuration
{
	public string name;
	public AnimationCurve curve;
	public float duration;
}
