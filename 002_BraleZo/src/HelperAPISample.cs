/*
 * Shows the same event reporting as the main sample, but through AdEventReporterHelper. The helper
 * takes the user ID in its constructor, and most calls also hand it the shared payload through
 * SetPayload before sending. Awake fills the payload, sends a launch event and registers the
 * custom, analytics and resend actions. Results are not shown on screen; each method only asks the
 * user to check the log. Every method builds a fresh helper, so no helper state carries over
 * between calls.
 */
using Ixdalor.Ad;
using Ixdalor.Core.Base.Ui;
using System.Collections.Generic;

public class HelperAPISample : TestUi
{
    private const string appSpecificUserId = "u1234567";
    /// <summary>
    /// Built once in Awake, so every method that calls SetPayload depends on Awake having run
    /// first.
    /// </summary>
    private Dictionary<string, string> payload;

    void Awake()
    {
        //起動時にLaunchEventを発火しておきましょう
        showMessage("SendLaunchEvent on Awake. Please Check Log");

        // Filled before the launch event below, so the first send carries both entries.
        payload = new Dictionary<string, string>();
        payload.Add("player_grade", "1");
        payload.Add("player_level", "10");

        AdEventReporterHelper helper = new AdEventReporterHelper(appSpecificUserId);
        helper.SetPayload(payload);
        helper.SendLaunchEvent();

        AddAction("CustomEvent", SendCustomEvent);
        AddAction("AnalyticsEvent", SendAnalyticsEvent);
        AddAction("ResendEvent", TryToResendQueuedEvents);
    }

    /// <summary>
    /// レポーター用LaunchEventハンドラーSendLaunchEvent.
    /// </summary>
    private void SendLaunchEvent()
    {
        showMessage("SendLaunchEvent Run. Please Check Log");

        AdEventReporterHelper helper = new AdEventReporterHelper(appSpecificUserId);
        helper.SetPayload(payload);
        helper.SendLaunchEvent();
    }

    private void SendLaunchEventWithoutBrowserTracking()
    {
        showMessage("SendLaunchEventWithoutBrowserTracking Run. Please Check Log");

        AdEventReporterHelper helper = new AdEventReporterHelper(appSpecificUserId);
        helper.SetPayload(payload);
        helper.SendLaunchEventWithoutBrowserTracking();
    }

    /// <summary>
    /// レポーター用LaunchEventハンドラーSendLaunchEvent.
    /// </summary>
    private void SendLaunchEventWithFOX()
    {
        showMessage("SendLaunchEventWithFOX Run. Please Check Log");

        AdEventReporterHelper helper = new AdEventReporterHelper(appSpecificUserId);
        helper.SetPayload(payload);
        helper.SendLaunchEventWithFOX();
    }

    private void SendResumeEvent()
    {
        showMessage("SendResumeEvent Run. Please Check Log");

        AdEventReporterHelper helper = new AdEventReporterHelper(appSpecificUserId);
        helper.SetPayload(payload);
        helper.SendResumeEvent();
    }

    private void SendCustomEvent()
    {
        showMessage("SendCustomEvent Run. Please Check Log");
        AdEventReporterHelper helper = new AdEventReporterHelper(appSpecificUserId);
        // No payload is set here; only the event ID goes to the helper.
        helper.SendCustomEvent("TUTORIAL_COMPLETE");
    }

    private void SendAnalyticsEvent()
    {
        showMessage("SendAnalyticsEvent Run. Please Check Log");

        AdEventReporterHelper helper = new AdEventReporterHelper(appSpecificUserId);
        helper.SetPayload(payload);
        helper.SendAnalyticsEvent("ANALYTICS_SAMPLE");
    }

    void TryToResendQueuedEvents()
    {
        showMessage("TryToResendQueuedEvents Run. Please Check Log");

        AdEventReporterHelper helper = new AdEventReporterHelper(appSpecificUserId);
        helper.TryToResendQueuedEvents();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Only resuming does anything here: it sends a resume event with the payload, then retries
        // queued events using the same helper.
        if (!pauseStatus)
        { 
            showMessage("SendResumeEvent OnApplicationPause. Please Check Log");

            AdEventReporterHelper helper = new AdEventReporterHelper(appSpecificUserId);
            helper.SetPayload(payload);
            helper.SendResumeEvent();
            helper.TryToResendQueuedEvents();
        }
    }
}
