using UnityEngine;
/// <summary>
/// Easeクラス
/// </summary>
public enum EaserEase
{
	/// <summary>
	/// Only member; its value is fixed at 0.
	/// </summary>
	test = 0
};
