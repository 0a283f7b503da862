/*
 * A MonoBehaviour timer that waits a set number of seconds and then invokes a callback, unless the
 * caller's GameObject is gone by then. GetInstance builds a new GameObject to host each timer;
 * StartTimer, StopTimer and ResetTimer drive one named coroutine.
 */
using System.Collections;
using UnityEngine;

namespace Ixdalor.Core.Base.Util
{
	/// <summary>
	/// Unity timer.
	/// </summary>
	public class UnityTimer : MonoBehaviour
	{
		// default callback timeout (3sec).
		public const float DEFAULTTIMEOUT = 3.0f;

		/// <summary>
		/// The caller game object.
		/// </summary>
		protected GameObject callerGameObj;

		/// <summary>
		/// The callback.
		/// </summary>
		protected System.Action callback;

		/// <summary>
		/// The timeout.
		/// </summary>
		protected float timeout;

		public static UnityTimer GetInstance(GameObject callerGameObj, System.Action callback, float timeout = DEFAULTTIMEOUT)
		{
			var timerObj = new GameObject();
			var timer = timerObj.AddComponent<UnityTimer>();
			// Setting a component's name renames its GameObject, here to "UnityTimer" followed by
			// the hash code.
			timer.name = timer.GetType().Name + timer.GetHashCode();
			timer.callerGameObj = callerGameObj;
			timer.callback = callback;
			timer.timeout = timeout;
			return timer;
		}

		/// <summary>
		/// Starts the timer.
		/// </summary>
		public void StartTimer()
		{
			// Started by string name so that StopTimer can stop it with StopCoroutine by the same
			// name.
			this.StartCoroutine("WaitAndDoCallback");
		}

		/// <summary>
		/// Resets the timer.
		/// </summary>
		public void ResetTimer()
		{
			this.StopTimer();
			this.StartTimer();
		}

		/// <summary>
		/// Stops the timer.
		/// </summary>
		public void StopTimer()
		{
			this.StopCoroutine("WaitAndDoCallback");
		}

		/// <summary>
		/// Waits and do callback.
		/// </summary>
		/// <returns>The and do callback.</returns>
		private IEnumerator WaitAndDoCallback()
		{
			// WaitForSeconds uses scaled time, so a Time.timeScale of 0 holds the callback back.
			yield return new WaitForSeconds(this.timeout);
			// Unity's overloaded equality treats a destroyed GameObject as null, so destroying the
			// caller suppresses the callback.
			if (this.callerGameObj != null)
			{
				this.callback();
			}
		}
	}
}
