using System;
using System.Collections;
using System.Diagnostics;
using BraleZo.ReversiD.Utils;
using UnityEngine;

/// <summary>
/// The server's clock on the client. AppAPI hands it the "time" of each reply (Unix time in
/// milliseconds); Now runs on from there. TickEvent fires once a second while the clock runs.
/// </summary>
public class APIClock
{
	private static APIClock mInstance;

	public static APIClock Instance {
		get {
			if (mInstance == null) {
				mInstance = new APIClock();
			}
			return mInstance;
		}
	}

	public event EventHandler<APIClockEventArgs> TickEvent;

	private readonly Stopwatch mSinceLastServerTime = new Stopwatch();

	private readonly APIClockEventArgs mTickArgs = new APIClockEventArgs(0);

	private Coroutine mTicking;

	private APIClock () {}

	/// <summary>The "time" of the last reply, in milliseconds.</summary>
	public double LastServerTime { get; private set; }

	/// <summary>The server time now, in milliseconds.</summary>
	public double Now {
		get { return LastServerTime + mSinceLastServerTime.Elapsed.TotalMilliseconds; }
	}

	public void ChangeLastServerTime (double time) {
		LastServerTime = time;
		mSinceLastServerTime.Reset();
		mSinceLastServerTime.Start();

		if (mTicking == null) {
			mTicking = UnityUtils.StartCoroutine(Tick());
		}
	}

	/// <summary>from is inclusive, to exclusive; a negative to has no end.</summary>
	public bool IsInSession (double from, double to) {
		return DateTimeUtils.IsDuration(Now, from, to);
	}

	public void RegisterTickEvent (EventHandler<APIClockEventArgs> handler) {
		TickEvent += handler;
	}

	public void UnregisterTickEvent (EventHandler<APIClockEventArgs> handler) {
		TickEvent -= handler;
	}

	private IEnumerator Tick () {
		var second = new WaitForSeconds(1f);

		while (true) {
			yield return second;

			if (TickEvent != null) {
				mTickArgs.SetNow(Now);
				TickEvent(this, mTickArgs);
			}
		}
	}
}
