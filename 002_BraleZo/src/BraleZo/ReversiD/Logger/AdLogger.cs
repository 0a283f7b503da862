/*
 * Sends ad-attribution and analytics events through the Ixdalor Ad SDK. Each public AdLogger call
 * builds one event object and hands it to a new ADReporter, which calls the matching
 * AdEventReporter method. If a send fails, the reporter logs the error and runs the same send
 * again after a timer. The attempt count lives in that reporter instance, so each event retries on
 * its own. A successful launch also passes the returned tracking URL on to FoxLogger.
 */
using System;


using Ixdalor.Ad;



using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Cache;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Logger {
	public static class AdLogger {

		public static void SendLaunch(string userId, Action successCallback)
		{
			var conversion = new LaunchEvent();
			conversion.UserId = userId;

			ADReporter reporter = new ADReporter(conversion);
			reporter.SendLaunch(successCallback);
		}
		
		public static void SendResume(string userId)
		{
			var resume = new ResumeEvent();
			resume.UserId = userId;

			ADReporter reporter = new ADReporter(resume);
			reporter.SendResume();
		}

		#region Custom Events Methods
		public static void SendStartDownloadBundle()
		{
			var e = CreateAnalyticsEvent("download_start");
			e.PutPayload("order", "1");
			e.PutPayload("size", StaticData.Instance.AssetBundleMB.ToString());
			SendCustomEvent(e);
		}

		public static void SendCompleteDownloadBundle()
		{
			var e = CreateAnalyticsEvent("download_complete");
			e.PutPayload("order", "1");
			e.PutPayload("size", StaticData.Instance.AssetBundleMB.ToString());
			SendCustomEvent(e);
		}

		public static void SendStartFirstPlay()
		{
			var e = CreateAnalyticsEvent("tutorial_start");
			SendCustomEvent(e);
		}

		public static void SendCompleteHowToBattle()
		{
			var e = CreateAnalyticsEvent("corevalue_complete");
			SendCustomEvent(e);
		}

		public static void SendCompleteFirstPlay()
		{
			var e = CreateAnalyticsEvent("tutorial_complete");
			SendCustomEvent(e);
		}
		#endregion

		#region Private Methods
		private static void SendCustomEvent(AnalyticsEvent e)
		{
			ADReporter reporter = new ADReporter(e);
			reporter.SendCustom();
		}

		private static AnalyticsEvent CreateAnalyticsEvent(string eventId)
		{
			var e = new AnalyticsEvent(eventId);
			return e;
		}
		#endregion
	}



	
	/// <summary>
	/// Holds one event and its retry count; a new instance is made for each send, so the count
	/// never carries over from one event to the next.
	/// </summary>
	class ADReporter 
	{
		private const int INTERVAL = 3000;
		private const int MAX = 5;


		
		
		/// <summary>
		/// Starts at 1 for the first attempt; Retry adds one before each resend.
		/// </summary>
		private int mCount = 1;
		private object mEvent;
		private AdEventReporter mRepoter;
		
		internal ADReporter(object e) 
		{
			this.mEvent = e;
			this.mRepoter = new AdEventReporter();
		}


		
		internal void SendLaunch(Action successCallback)
		{
			mRepoter.SendLaunchEvent(mEvent as LaunchEvent, 
				(isBrowserAdTrackingNeeded, browserAdTrackingURL) => 
			{
				FoxLogger.SendConversion(browserAdTrackingURL);
				if (successCallback != null) successCallback();
			}, 
				(error) => 
			{
				Debug.LogError ("ADReporter.SendLaunch Error: \n" + error);
				// The launch success callback is carried through the retry chain, so it runs
				// either after a later success or once the retries run out.
				Retry(SendLaunch, successCallback);
			});
		}
		
		internal void SendResume() 
		{
			mRepoter.SendAnalyticsEvent(mEvent as ResumeEvent,
				                       () =>
			{
				// Success
			},
				                       // Fail
				                       (error) => 
			                       {
				Debug.LogError ("ADReporter.SendResume Error:\n" + error.Code);
				Retry(SendResume);
			});
		}

		internal void SendCustom()
		{
			mRepoter.SendAnalyticsEvent(mEvent as AnalyticsEvent,
				() =>
			{
				// Success
			},
				// Fail
				(error) => 
			{
				Debug.LogError ("ADReporter.SendCustom Error:\n" + error.Code);
				Retry(SendCustom);
			});
		}
		
		/// <summary>
		/// Wraps a send that takes no arguments so it fits the general Retry, with no success
		/// callback to run when the attempts are used up.
		/// </summary>
		private void Retry(Action action)
		{
			//　リトライ処理
			Retry(
				// excute
				(callback) =>
			{
				action();
			}
				,
				// success
				null
				);
		}


		
		private void Retry(Action<Action> action, Action successCallback)
		{
			mCount++;
			
			// With MAX at 5, the count goes 2, 3, 4 and 5 over four resends. The next failure
			// makes it 6, which ends the retries and still calls successCallback, so there are
			// five attempts in all.
			if (mCount > MAX)
			{
				if (successCallback != null) successCallback();
				return;
			}
			
			// Each resend is scheduled through Timer.SetTimeout with INTERVAL (3000) rather than
			// run at once.
			Timer.SetTimeout(INTERVAL, 
			                 () => 
			{
				action(successCallback);
			},
			                 
			                 null
			                 );
			
		}


		
	}
	
}
