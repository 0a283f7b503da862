/*
 * Wraps one AdEventReporter for a fixed user id and turns launch, resume, custom and analytics
 * requests into reporter calls with logging callbacks. Most sends build an event, stamp it through
 * AddUserIdAndPayload with the stored UserId and the payload set earlier by SetPayload, and then
 * hand it to the reporter. Failed resume, custom and analytics sends are passed to
 * AdEventReporter.EnqueueUnsentEvent, and TryToResendQueuedEvents logs the results of a resend
 * pass. The three launch variants differ only in what their success callback does with the browser
 * tracking flag and URL.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Ui;
using Ixdalor.Core.Base.Util;
using UnityEngine;

namespace Ixdalor.Ad
{
	public class AdEventReporterHelper
	{
		private const string foxModuleName = "FoxPlugin";
		public string UserId { get; private set;}
		private AdEventReporter reporter;
		/// <summary>
		/// Table assigned to every stamped event; null means events keep the empty payload their
		/// constructor made.
		/// </summary>
		private SerializableHashtable payload;

		public AdEventReporterHelper(string userId) {
			reporter = new AdEventReporter();
			this.UserId = userId;
		}

		public void SetPayload(Dictionary<string, string> payload)
		{
			// Null clears the stored payload, so later events keep their own empty table.
			if (payload == null) {
				this.payload = null;
				return;
			}
			this.payload = new SerializableHashtable(payload);
		}

		public void SendLaunchEvent()
		{
			LaunchEvent launchEvent = new LaunchEvent();
			AddUserIdAndPayload(launchEvent);
			reporter.SendLaunchEvent(
				launchEvent,
				delegate(bool isBrowserAdTrackingNeeded, string browserAdTrackingURL)
				{
					MLog.ifo("isBrowser:{0}, TrackingURL:{1}",isBrowserAdTrackingNeeded,browserAdTrackingURL);
					// Acts only when the reporter's response asks for browser tracking. The in-app
					// browser is preferred and the external browser is the fallback.
					if (isBrowserAdTrackingNeeded) {
						if (reporter.IsInAppBrowserAvailable) {
							reporter.LaunchInAppBrowser(browserAdTrackingURL);
						} else {
							reporter.LaunchExternalBrowser(browserAdTrackingURL);
						}
					}
					MLog.i("sendAdLaunchEvent Success");
				},
				delegate(AdError  error)
				{
					MLog.e("sendAdLaunchEvent Error: " + error);
				});
		}

		/// <summary>
		/// Sends the same launch report but ignores the tracking flag and URL, so no browser is
		/// opened.
		/// </summary>
		public void SendLaunchEventWithoutBrowserTracking()
		{
			LaunchEvent launchEvent = new LaunchEvent();
			AddUserIdAndPayload(launchEvent);
			reporter.SendLaunchEvent(launchEvent,
				delegate(bool isBrowserAdTrackingNeeded, string browserAdTrackingURL){
					MLog.i("sendLaunchEventWithoutBrowserTracking Success");
				},
				delegate(AdError error) {
					MLog.e("sendLaunchEventWithoutBrowserTracking Error: " + error);
				});
		}

		public void SendLaunchEventWithFOX()
		{
			// The plugin is resolved by type name at runtime. If it is absent, the user sees the
			// quit dialog and the method throws before any event is built or sent.
			Type foxType = Runtime.GetTypeInAllAssemblies(foxModuleName);
			if (foxType == null) {
				this.ShowQuitDialog("FoxPlugin is not found.");
				throw new Exception("FoxPlugin is not found.");
			}
			LaunchEvent launchEvent = new LaunchEvent();
			AddUserIdAndPayload(launchEvent);
			reporter.SendLaunchEvent(launchEvent,
				delegate(bool isBrowserAdTrackingNeeded, string browserAdTrackingURL){
					MLog.ifo("isBrowser:{0}, TrackingURL:{1}",isBrowserAdTrackingNeeded,browserAdTrackingURL);
					try{
						// Looks up a static sendConversion(string, string) and calls it with the
						// tracking URL and the platform IDFA. Any failure, such as a missing
						// method, a different signature or an exception inside the call, shows the
						// quit dialog and throws a new exception from the callback.
						MethodInfo sendConversionMethod = foxType.GetMethod("sendConversion", new Type[] {typeof(string), typeof(string)});
						sendConversionMethod.Invoke(null, new string[] { browserAdTrackingURL, Ixdalor.Core.SDK.Platform.Instance.IDFA});
					}
					catch (Exception)	{
						this.ShowQuitDialog("FoxPlugin is not compatible.");
						throw new Exception("FoxPlugin is not compatible.");
					}
					MLog.i("sendLaunchEventWithFOX Success");
				},
				delegate(AdError error) {
					MLog.e("sendLaunchEventWithFOX Error: " + error);
				});
		}

		public void SendResumeEvent()
		{
			ResumeEvent resumeEvent = new ResumeEvent();
			AddUserIdAndPayload(resumeEvent);
			reporter.SendAnalyticsEvent(
				resumeEvent,
				delegate() {
					MLog.i("sendResumeEvent Success");
				},
				delegate(AdError error) {
					MLog.e("sendResumeEvent Error:" + error);
					// A failed resume event goes to the reporter's unsent queue instead of being
					// dropped.
					AdEventReporter.EnqueueUnsentEvent(resumeEvent);
				});
		}

		public void SendCustomEvent(string eventId)
		{
			CustomEvent customEvent = new CustomEvent(eventId);
			// The reporter decides whether this custom event was already reported; a repeat is
			// only logged. Unlike the other sends, no user id or payload is attached here.
			if (!reporter.IsCustomEventSent(customEvent)) {
				reporter.SendCustomEvent(
					customEvent,
					delegate() {
						MLog.i("SendCustomEvent " + eventId + " Success");
					},
					delegate(AdError error) {
						MLog.e("SendCustomEvent " + eventId + " Error:" + error);
						AdEventReporter.EnqueueUnsentEvent(customEvent);
					});
			} else {
				MLog.e("SendCustomEvent " + eventId + " has been already sent.");
			}
		}

		public void SendAnalyticsEvent(string eventId)
		{
			AnalyticsEvent someEvent = new AnalyticsEvent(eventId);
			AddUserIdAndPayload(someEvent);
			reporter.SendAnalyticsEvent(
				someEvent,
				delegate() {
					MLog.i("SendAnalyticsEvent " + eventId + " Success");
				},
				delegate(AdError error) {
					MLog.e("SendAnalyticsEvent " + eventId + " Error:" + error);
					AdEventReporter.EnqueueUnsentEvent(someEvent);
				});
		}

		public void TryToResendQueuedEvents()
		{
			AdEventReporter.TryToResendQueuedEvents(
				delegate(List<AdEventReporter.ResentEventResult> resentEventResults){
					// Tallies the results for one summary line. For example, three results with
					// two successes log successCount=2, errorCount=1.
					if (resentEventResults.Count == 0) {
						MLog.i("resentEventResults is empty.");
						return;
					}
					int successCount = 0;
					int errorCount = 0;
					foreach(AdEventReporter.ResentEventResult resentEventResult in resentEventResults){
						if (resentEventResult.isSuccess) {
							MLog.ifo("Resend Success. AdEvent:{0}",resentEventResult.adEvent);
							successCount++;
						} else {
							MLog.ifo("Resend Error.   AdEvent:{0}, AdError:{1}",resentEventResult.adEvent, resentEventResult.adError);
							errorCount++;
						}
					}
					MLog.ifo("ResentEventResult successCount={0}, errorCount={1} ", successCount, errorCount);
				});
		}

		/// <summary>
		/// UserId and payload are written only when non-null, so a null value leaves the event's
		/// constructor default in place. A null event is logged and ignored.
		/// </summary>
		private void AddUserIdAndPayload(AnalyticsEvent targetEvent)
		{
			if (targetEvent == null) {
				MLog.e("AddUserIdAndPayload's argument is null");
				return;
			}
			if (UserId != null) {
				targetEvent.UserId = UserId;
			}
			if (payload != null) {
				targetEvent.Payload = payload;
			}
		}
		/// <summary>
		/// Dismissing the dialog quits the application, so callers use it only for fatal setup
		/// errors.
		/// </summary>
		private void ShowQuitDialog(string err_msg)
		{
			AlertDialog.GetInstance()
				.SetTitle("Error")
				.SetMessage(err_msg)
				.SetOkLabel("terminate")
				.SetOnDismiss(delegate(AlertDialog dialog, string message) {
					Application.Quit();
				})
				.ShowAlert();
		}
	}
}
