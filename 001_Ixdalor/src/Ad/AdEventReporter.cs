/*
 * Reports ad and analytics events to the platform backend and hands each outcome back through
 * success and error callbacks. Launch, resume, custom and click events go through a JSON-RPC
 * client, while plain analytics and billing events are posted as JSON to the analytics URL. A
 * SharedPreferences store records whether a launch event has gone out and which custom event IDs
 * succeeded, and that record drives the isFirstLaunch flag in later requests. Failed events can be
 * put in an ObjectStorage queue capped at 100 entries. They are replayed oldest-first one at a
 * time, each callback starting the next send, with static flags preventing overlapping passes and
 * tracking whether the storage must be truncated.
 */
namespace Ixdalor.Ad {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Ixdalor.Core.Base.Bridge;
    using Ixdalor.Core.Base.Common;
    using Ixdalor.Core.Base.Net;
    using Ixdalor.Core.Base.Util;
    using Ixdalor.Core.SDK;
    using UnityEngine;

    public class AdEventReporter {
        /// <summary>
        /// Preference key set to 1 once a first-launch request has succeeded; IsFirstLaunch reads
        /// it to decide the isFirstLaunch flag.
        /// </summary>
        private const string SENT_LAUNCH_EVENT_KEY_NAME = "sentLaunchEvents";
        /// <summary>
        /// Joined with the event ID to form one flag key per custom event, e.g. event "level_up"
        /// gives "sentCustomEvents.level_up".
        /// </summary>
        private const String SENT_CUSTOM_EVENT_PREFIX = "sentCustomEvents.";
        /// <summary>
        /// ObjectStorage instance name for the resend queue, whose entries are keyed by each
        /// event's RequestId.
        /// </summary>
        internal const string RESENT_ADEVENT_PREF_NAME = "resentAdEvents";
        /// <summary>
        /// Upper bound on queued events; EnqueueUnsentEvent drops the oldest entries beyond this
        /// count.
        /// </summary>
        private const int MAX_QUEUE_SIZE = 100;
        /// <summary>
        /// Key name passed to the native layer in getLaunchUrl so it knows where the launch URL is
        /// kept.
        /// </summary>
        internal const string LAUNCH_URL_PREFS_KEY_NAME = "launch_url";
        /// <summary>
        /// Static because ResendEvent creates a new reporter per event; true from the start of a
        /// resend pass until its final callback finishes.
        /// </summary>
        private static bool isRunningResendQueue = false;
        /// <summary>
        /// Set when removing a resent event from storage throws, so the whole queue storage is
        /// truncated at the end of the pass.
        /// </summary>
        private static bool isNeedStorageTruncate = false;
        /// <summary>
        /// Null means the native layer has not been asked yet; once set, the cached answer is
        /// reused by every instance.
        /// </summary>
        private static bool? isInAppBrowserAvailable = null;
        /// <summary>
        /// Its preference name is also sent to the native layer in getLaunchUrl.
        /// </summary>
        private SharedPreferences pref = new SharedPreferences("AdEventReporter");
        public AdEventReporter() {
        }
        /// <summary>
        /// Wraps the caller's callback so that a successful first launch is persisted before the
        /// response's result.trackingUrl and result.isLaunchBrowser are handed on. The defaults are
        /// an empty string and false. Because the flag is only written on success, a failed first
        /// launch is reported as first again next time.
        /// </summary>
        public void SendLaunchEvent(LaunchEvent launchEvent, System.Action<bool, string> onSuccess, System.Action<AdError> onError) {
            System.Action<bool, Dictionary<string, object>> adOnSuccess =
                delegate(bool isFirstLaunch, Dictionary<string, object> response) {
                if (isFirstLaunch) {
                    this.pref.SetInt(SENT_LAUNCH_EVENT_KEY_NAME, 1);
                    this.pref.Save();
                }
                if (onSuccess != null) {
                    IDictionary contents = DicUtil.GetDic(response, "result");
                    var trackingUrl = DicUtil.GetStr(contents, "trackingUrl", string.Empty);
                    var isLaunchBrowser = DicUtil.GetBool(contents, "isLaunchBrowser", false);
                    MLog.df("isLaunchBrowser:{0} trackingUrl:{1}", isLaunchBrowser, trackingUrl);
                    onSuccess(isLaunchBrowser, trackingUrl);
                }
            };
            // first launch
            this.SendLaunchOrResumeEvent(launchEvent, adOnSuccess, onError);
        }
        /// <summary>
        /// Uses the same request path as launch, but the response is ignored and the first-launch
        /// flag is never written here.
        /// </summary>
        public void SendAnalyticsEvent(ResumeEvent resumeEvent, System.Action onSuccess, System.Action<AdError> onError) {
            System.Action<bool, Dictionary<string, object>> adOnSuccess = delegate(bool isFirstLaunch, Dictionary<string, object> response) {
                if (onSuccess != null) {
                    onSuccess();
                }
            };
            // resume
            this.SendLaunchOrResumeEvent(resumeEvent, adOnSuccess, onError);
        }
        public void LaunchExternalBrowser(string url) {
            Application.OpenURL(url);
        }
        /// <summary>
        /// The command's result is not inspected, so the caller gets no indication whether the
        /// browser opened.
        /// </summary>
        public void LaunchInAppBrowser(string url) {
            Command cmd = new Command(Name.CmdInAppBrowser);
            cmd.AddParam(Name.callMethod, Name.LaunchInAppBrowser);
            cmd.AddParam(Name.url, url);
            cmd.Execute();
        }
        /// <summary>
        /// The first read runs a native command. A zero retCode with a non-empty JSON value yields
        /// its isAvailable field, defaulting to false, and any other result caches false.
        /// </summary>
        public bool IsInAppBrowserAvailable {
            get {
                if (isInAppBrowserAvailable == null) {
                    Command cmd = new Command(Name.CmdInAppBrowser);
                    cmd.AddParam(Name.callMethod, Name.IsInAppBrowserAvailable);
                    CommandResult result = cmd.Execute();
                    if(result.retCode == 0 && !string.IsNullOrEmpty(result.retValue)) {
                        // check response
                        isInAppBrowserAvailable = DicUtil.GetBool(
                            JSONUtil.Deserialize(result.retValue),
                            Name.isAvailable, false);
                    } else {
                        // command error. default value is false.
                        isInAppBrowserAvailable = false;
                    }
                }
                return (bool)isInAppBrowserAvailable;
            }
        }
        /// <summary>
        /// Shared by launch and resume. It reads the first-launch state, pulls any launch URL from
        /// the native layer into the event, and builds sorted parameters that carry isFirstLaunch
        /// both at top level and inside the analytics payload. It then calls app.fireInstall.
        /// </summary>
        private void SendLaunchOrResumeEvent(AnalyticsEvent launchEvent,
                                             System.Action<bool, Dictionary<string, object>> onSuccess,
                                             System.Action<AdError> onError) {
            bool isFirstLaunch = this.IsFirstLaunch();
            MLog.i("isFirstLaunch = " + isFirstLaunch);
            // Return success immediately in editor for testing.
            if (!Runtime.IsRunnableInUnityEditor()) {
                // When the runtime check returns false, no request is made and an empty response
                // is passed on. The SendLaunchEvent wrapper still marks the launch as sent.
                onSuccess(isFirstLaunch, new Dictionary<string, object>());
                return;
            }

            string launchUrl = getLaunchUrl();
            // An empty native result leaves any URL already on the event untouched.
            if (!string.IsNullOrEmpty(launchUrl)) {
                launchEvent.LaunchUrl = launchUrl;
            }

            // Create params
            SortedDictionary<string, object> parameterDic = new SortedDictionary<string, object> {
                {"appId", Platform.Instance.AppId},
                {"duid", Platform.Instance.DUID},
                {"deviceType", Platform.Instance.DeviceType},
                {"isFirstLaunch", isFirstLaunch},
                {"analytics", launchEvent.ToDictionary(isFirstLaunch)}
            };

            if(Runtime.IsIOS()) {
                parameterDic.Add("idfa", Platform.Instance.IDFA);
                parameterDic.Add("bundleVersion", Platform.Instance.BundleVersion);
            }

            IxdalorJsonRpcClient client = new IxdalorJsonRpcClient();
            // Not null-checked because both callers pass their own wrapper delegate.
            client.OnSuccess += delegate(Dictionary<string, object> response) {
                // Notify success. sendLaunchEvent do task (if this is first event) and return url
                onSuccess(isFirstLaunch, response);
            };
            client.OnError += delegate(HttpError error) {
                if (onError != null) {
                    onError(AdError.CreateAdError(error));
                }
            };
            // fire
            client.CallMethod(URLConfig.PF_API_DOMAIN_SSL_URL_v203, "app.fireInstall", parameterDic);
        }

        /// <summary>
        /// Returns true only while the stored value is 0; SendLaunchEvent sets it to 1 after a
        /// successful first launch.
        /// </summary>
        internal bool IsFirstLaunch() {
            bool isFirstLaunch = false;
            int sentOldLaunchEvents = this.pref.GetInt(SENT_LAUNCH_EVENT_KEY_NAME);
            if (sentOldLaunchEvents == 0) {
                isFirstLaunch = true;
            }
            return isFirstLaunch;
        }
        
        /// <summary>
        /// The ID is validated before the runtime short-circuit, so empty or reserved IDs fail in
        /// every environment. The short-circuit path reports success without recording the sent
        /// flag.
        /// </summary>
        public void SendCustomEvent(CustomEvent customEvent, System.Action onSuccess, System.Action<AdError> onError) {
            string eventId = customEvent.EventId;
            if (!CheckEventId(eventId, onError)) {
                return;
            }

            // Return success immediately in editor for testing.
            if(!Runtime.IsRunnableInUnityEditor()) {
                onSuccess();
                return;
            }

            // Create params
            SortedDictionary<string, object> parameterDic = new SortedDictionary<string, object> {
                {"appId", Platform.Instance.AppId},
                {"duid", Platform.Instance.DUID},
                {"eventId", eventId},
                {"analytics", customEvent.ToDictionary()}
            };

            if(Runtime.IsIOS()) {
                parameterDic.Add("idfa", Platform.Instance.IDFA);
                parameterDic.Add("uiid", Platform.Instance.UIID);
            }
            // Call fireCustomEvent
            IxdalorJsonRpcClient client = new IxdalorJsonRpcClient();
            client.OnSuccess += delegate(Dictionary<string, object> response) {
                // Recorded before the caller is notified, so IsCustomEventSent already returns
                // true inside onSuccess.
                this.pref.SetInt(SENT_CUSTOM_EVENT_PREFIX + eventId, 1);
                this.pref.Save();
                
                if (onSuccess != null) {
                    onSuccess();
                }
            };
            client.OnError += delegate(HttpError error) {
                if (onError != null) {
                    onError(AdError.CreateAdError(error));
                }
            };
            client.CallMethod(URLConfig.PF_API_DOMAIN_SSL_URL_v203, "app.fireCustomEvent", parameterDic);
        }

        /// <summary>
        /// An empty ID only logs a warning and returns false; otherwise the per-ID flag must equal
        /// exactly 1.
        /// </summary>
        public bool IsCustomEventSent(CustomEvent customEvent) {
            if (string.IsNullOrEmpty(customEvent.EventId)) {
                var message = "eventID is empty.";
                MLog.w(message);
                return false;
            }

            return this.pref.GetInt(SENT_CUSTOM_EVENT_PREFIX + customEvent.EventId) == 1;
        }

        /// <summary>
        /// Routes ResumeEvent, including its subclasses, to the launch/resume path. An exact
        /// AnalyticsEvent is posted to the analytics URL, and any other subclass throws
        /// ArgumentException, since those types have their own methods.
        /// </summary>
        public void SendAnalyticsEvent(AnalyticsEvent analyticsEvent, System.Action onSuccess, System.Action<AdError> onError) {
            if (analyticsEvent is ResumeEvent) {
                // The cast selects the ResumeEvent overload at compile time; passing the
                // AnalyticsEvent-typed variable would resolve back to this method.
                this.SendAnalyticsEvent(analyticsEvent as ResumeEvent, onSuccess, onError);
                return;
            }

            if (analyticsEvent != null && analyticsEvent.GetType() != typeof(AnalyticsEvent)) {
                throw new System.ArgumentException("please call proper method: " + analyticsEvent.GetType());
            }
            
            if (!CheckEventId(analyticsEvent.EventId, onError)) {
                return;
            }

            // Return success immediately in editor for testing.
            if(!Runtime.IsRunnableInUnityEditor()) {
                onSuccess();
                return;
            }

            // Platform setup runs before the HTTP client is created and the payload is built.
            Platform.Initialize();
            var client = HttpClient.Create();
            client.OnSuccess += delegate(int code, string content) {
                // Notify success
                if (onSuccess != null) {
                    onSuccess();
                }
            };
            client.OnError += delegate(int code, string content) {
                // Notify error
                if (onError != null) {
                    onError(AdError.CreateAdError(new HttpError(code, content)));
                }
            };
            // The payload embeds the current first-launch state, which is read at send time rather
            // than stored on the event.
            client.PostJSON(URLConfig.ANALYTICS_URL, analyticsEvent.ToDictionary(this.IsFirstLaunch()));
        }

        /// <summary>
        /// Sends promotion.fireClick with ad, campaign and frame identifiers taken from the click
        /// event plus default analytics fields. It returns result.url, or an empty string if it is
        /// absent. The short-circuit path also yields an empty string.
        /// </summary>
        public void SendClickEvent(ClickEvent clickEvent, System.Action<string> onSuccess, System.Action<AdError> onError) {
            // Return success immediately in editor for testing.
            if(!Runtime.IsRunnableInUnityEditor()) {
                onSuccess(string.Empty);
                return;
            }

            // Create params
            SortedDictionary<string, object> parameterDic = new SortedDictionary<string, object> {
                {"adType", clickEvent.GetValue("adType")},
                {"adId", clickEvent.GetValue("id")},
                {"appId", Platform.Instance.AppId},
                {"campaignId", clickEvent.GetValue("campaignId")},
                {"frameId", clickEvent.GetValue("frameId")},
                {"duid", Platform.Instance.DUID},
                {"deviceType", Platform.Instance.DeviceType},
                {"analytics", AnalyticsEvent.GetDefaultAnalyticsFields()}
            };

            if(Runtime.IsIOS()) {
                parameterDic.Add("idfa", Platform.Instance.IDFA);
            }

            string trackingId = clickEvent.GetValue("trackingId");
            // trackingId is only sent when the click event carries a non-empty value; otherwise
            // the key is left out entirely.
            if (!string.IsNullOrEmpty(trackingId)) {
                parameterDic.Add("trackingId", trackingId);
            }
            
            // Call fireClick
            IxdalorJsonRpcClient client = new IxdalorJsonRpcClient();
            client.OnSuccess += delegate(Dictionary<string, object> response) {
                IDictionary contents = DicUtil.GetDic(response, "result");
                String url = DicUtil.GetStr (contents, "url", string.Empty);
                
                onSuccess(url);
            };
            client.OnError += delegate(HttpError error) {
                if (onError != null) {
                    onError(AdError.CreateAdError(error));
                }
            };
            client.CallMethod(URLConfig.PF_API_DOMAIN_SSL_URL_v203, "promotion.fireClick", parameterDic);
        }

        /// <summary>
        /// Persists the product in the "AdBillingProduct" object storage under its ProductId. An
        /// empty ProductId reports an internal SDK error and stores nothing.
        /// </summary>
        public void RegisterBillingProduct(BillingProduct billingProduct, System.Action onSuccess, System.Action<AdError> onError) {
            if (string.IsNullOrEmpty(billingProduct.ProductId)) {
                if (onError != null) {
                    onError(AdError.CreateInternalSDKError("ProductId is null."));
                }
                return;
            }
            try {
                var storage = ObjectStorage.GetInstance("AdBillingProduct");
                storage.Store(billingProduct.ProductId, billingProduct);
                storage.Commit();
            } catch (Exception ex) {
                MLog.ex(ex);
                if (onError != null) {
                    onError(AdError.CreateInternalSDKError(ex.ToString()));
                }
            }
            
            if (onSuccess != null) {
                onSuccess();
            }
        }
        
        /// <summary>
        /// Posts the billing event's dictionary to the analytics URL with no ID validation, unlike
        /// custom and analytics events.
        /// </summary>
        public void SendBillingEvent(BillingEvent billingEvent, System.Action onSuccess, System.Action<AdError> onError) {
            // Return success immediately in editor for testing.
            if(!Runtime.IsRunnableInUnityEditor()) {
                onSuccess();
                return;
            }

            Platform.Initialize();
            var client = HttpClient.Create();
            client.OnSuccess += delegate(int code, string content) {
                // Notify success
                if (onSuccess != null) {
                    onSuccess();
                }
            };
            client.OnError += delegate(int code, string content) {
                // Notify error
                if (onError != null) {
                    onError(AdError.CreateAdError(new HttpError(code, content)));
                }
            };

            var dic = billingEvent.ToDictionary();
            client.PostJSON(URLConfig.ANALYTICS_URL, dic);
        }

        /// <summary>
        /// LaunchEvent and ClickEvent, matched by exact type, are refused. Other events are stored
        /// under their RequestId and committed before the size check. If the queue then exceeds the
        /// cap, all entries are loaded, sorted by CreatedTs and the oldest removed; e.g. 103
        /// entries gives 103 - 100 = 3 removals of the three earliest.
        /// </summary>
        public static void EnqueueUnsentEvent(AdEvent adEvent){
            if (adEvent.GetType() == typeof(LaunchEvent) || adEvent.GetType() == typeof(ClickEvent)) {
                MLog.e(adEvent.GetType() + " cannot be resent.");
                return;
            }
            
            AnalyticsEvent analyticsEvent = adEvent as AnalyticsEvent;
            ObjectStorage storage = ObjectStorage.GetInstance(RESENT_ADEVENT_PREF_NAME);
            storage.Store(analyticsEvent.RequestId, adEvent);
            storage.Commit();
            
            int countAll = storage.CountAll();
            if (countAll > MAX_QUEUE_SIZE) {
                List<AnalyticsEvent> queuedEvents = storage.LoadAll<AnalyticsEvent>();
                // Ascending CreatedTs, so index 0 is the oldest event and is removed first.
                queuedEvents.Sort((a, b) => (int)(a.CreatedTs - b.CreatedTs));
                for (int i = 0; i < countAll - MAX_QUEUE_SIZE; i++) {
                    storage.Remove(queuedEvents[i].RequestId);
                    MLog.df("Removed AdEvent EnqueuedTime={0}", queuedEvents[i].CreatedTs);
                }
                storage.Commit();
            }
        }

        /// <summary>
        /// Every early exit still invokes the callback with an empty list, covering no network, a
        /// pass already running, or an empty queue. Otherwise the running flag is set, queued
        /// events are sorted oldest-first, and the chain is started. The callback later receives
        /// results in send order.
        /// </summary>
        public static void TryToResendQueuedEvents(System.Action<List<ResentEventResult>> onEventResendComplete) {
            if (onEventResendComplete == null) {
                MLog.w("Could not invoke TryToResendQueuedEvents because the onEventResendComplete was null.");
                return;
            }

            List<ResentEventResult> eventResults = new List<ResentEventResult>();
            if (!Runtime.IsNetworkAvailable()) {
                MLog.i("Could not invoke TryToResendQueuedEvents because the network was not reachable.");
                onEventResendComplete(eventResults);
                return;
            }
            if (isRunningResendQueue) {
               MLog.i("Could not invoke TryToResendQueuedEvents because TryToResendQueuedEvents is running.");
                onEventResendComplete(eventResults);
                return;
            }
            // Set before storage is loaded so a second call arriving during the pass returns at
            // the check above.
            isRunningResendQueue = true;
            isNeedStorageTruncate = false;
            ObjectStorage storage = ObjectStorage.GetInstance(RESENT_ADEVENT_PREF_NAME);
            List<AnalyticsEvent> resendEvents = storage.LoadAll<AnalyticsEvent>();
            MLog.i("ResendQueuedSize=" + resendEvents.Count);
            if (resendEvents.Count == 0) {
                isRunningResendQueue = false;
                onEventResendComplete(eventResults);
                return;
            }
            // Resending in creation order keeps the server's event order close to the order the
            // events occurred.
            resendEvents.Sort((a, b) => (int)(a.CreatedTs - b.CreatedTs));
            IEnumerator<AnalyticsEvent> e = resendEvents.GetEnumerator();
            // The list is known to be non-empty here, so Current is valid for the first
            // ResendEvent call.
            e.MoveNext();// set current
            ResendEvent(e, storage, eventResults, onEventResendComplete);
        }

        /// <summary>
        /// Sends e.Current and advances only from inside its success or error callback, so at most
        /// one request is in flight per pass. The last callback truncates storage if flagged,
        /// releases it, reports all results and only then clears the running flag.
        /// </summary>
        private static void ResendEvent(IEnumerator<AnalyticsEvent> e, ObjectStorage storage, List<ResentEventResult> eventResults, System.Action<List<ResentEventResult>> onEventResendComplete) {
            AnalyticsEvent adEvent = e.Current;
            MLog.ifo("Resend Start {0} RequestId:{1}", adEvent.GetType().Name, adEvent.RequestId);
            System.Action adTaskOnSuccess = delegate() {
                MLog.ifo("Resend Success {0} RequestId:{1}", adEvent.GetType().Name, adEvent.RequestId);
                // If did not succeed in removing from storage, write flag and truncate storage after resending all events
                try {
                    // Removing on success keeps the event from being sent again on the next pass.
                    storage.Remove(adEvent.RequestId);
                    storage.Commit();
                } catch (Exception) {
                    MLog.i("ObjectStorage remove failed RequestId: " + adEvent.RequestId);
                    isNeedStorageTruncate = true;
                }
                eventResults.Add(new ResentEventResult(true, adEvent, null));
                // Next task
                if (e.MoveNext()) {
                    ResendEvent(e, storage, eventResults, onEventResendComplete);
                } else {
                    if (isNeedStorageTruncate) {
                        storage.Truncate();
                        isNeedStorageTruncate = false;
                    }
                    storage.Release();
                    onEventResendComplete(eventResults);
                    isRunningResendQueue = false;
                }
            };

            System.Action<AdError> adTaskOnError = delegate(AdError error) {
                MLog.ifo("Resend Error {0} RequestId:{1} {2}", adEvent.GetType().Name, adEvent.RequestId, error);
                // Remove if is Client Error, prepared for BAD_PARAMETERR
                if (error.ErrorType == AdErrorType.ResentErrorBadParameter) {
                    try {
                        storage.Remove(adEvent.RequestId);
                        storage.Commit();
                    } catch (Exception) {
                        MLog.i("ObjectStorage remove failed RequestId: " + adEvent.RequestId);
                        isNeedStorageTruncate = true;
                    }
                }
                eventResults.Add(new ResentEventResult(false, adEvent, error));

                // Next task
                if (e.MoveNext()) {
                    ResendEvent(e, storage, eventResults, onEventResendComplete);
                } else {
                    if (isNeedStorageTruncate) {
                        storage.Truncate();
                        isNeedStorageTruncate = false;
                    }
                    storage.Release();
                    onEventResendComplete(eventResults);
                    isRunningResendQueue = false;
                }
            };

            // Resend event from storage
            AdEventReporter reporter = new AdEventReporter();

            // Dispatch uses the exact runtime type for ResumeEvent, CustomEvent and
            // AnalyticsEvent, but `is` for BillingEvent, so BillingEvent subclasses are also
            // accepted. Any other type goes to the error callback, which records the failure and
            // keeps the chain moving.
            Type clazz = adEvent.GetType();
            if (clazz == typeof(ResumeEvent)) {
                reporter.SendAnalyticsEvent((ResumeEvent)adEvent, adTaskOnSuccess, adTaskOnError);
            }
            else if (clazz == typeof(CustomEvent)) {
                // Replayed custom events are validated again and, on success, get their sent flag
                // recorded like a first send.
                reporter.SendCustomEvent((CustomEvent)adEvent, adTaskOnSuccess, adTaskOnError);
            }
            else if (adEvent is BillingEvent) {
                reporter.SendBillingEvent((BillingEvent)adEvent, adTaskOnSuccess, adTaskOnError);
            }
            else if (clazz == typeof(AnalyticsEvent)) {
                // Here the static type is AnalyticsEvent, so the dispatching overload runs and
                // posts it to the analytics URL.
                reporter.SendAnalyticsEvent(adEvent, adTaskOnSuccess, adTaskOnError);
            } else {
                adTaskOnError(AdError.CreateInternalSDKError("Not supported re-send adEvent"));
            }
        }

        /// <summary>
        /// Rejects empty IDs and IDs starting with an underscore, reporting an error with code 0.
        /// For example "_install" fails and "install" passes. It returns true only when the ID is
        /// accepted.
        /// </summary>
        private bool CheckEventId(string eventId, System.Action<AdError> onError)
        {
            if (string.IsNullOrEmpty(eventId))
            {
                var message = "eventID is empty.";
                MLog.w(message);
                if (onError != null)
                {
                    onError(AdError.CreateAdError(new HttpError(0, message)));
                }

                return false;
            }
            if (eventId.StartsWith("_"))
            {
                var message = "eventId(" + eventId + ") which starts with '_' is reserved by SDK";
                MLog.w(message);
                if (onError != null)
                {
                    onError(AdError.CreateAdError(new HttpError(0, message)));
                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// One entry per replayed event; adError is null when isSuccess is true.
        /// </summary>
        public class ResentEventResult {
            public bool isSuccess;
            public AdEvent adEvent;
            public AdError adError;
            internal ResentEventResult(bool isSuccess, AdEvent adEvent, AdError adError) {
                this.isSuccess = isSuccess;
                this.adEvent = adEvent;
                this.adError = adError;
            }
        }

        // Returns launch url
        private string getLaunchUrl() {
            // The native layer is given the preference name and key, and its value is used only
            // when retCode is 0; any other result returns an empty string.
            string launchUrl = string.Empty;
            Command cmd = new Command(Name.CmdExtraProtocol);
            cmd.AddParam(Name.preferenceName, this.pref.GetPreferenceName());
            cmd.AddParam(Name.launchUrlKeyName, LAUNCH_URL_PREFS_KEY_NAME);
            CommandResult result = cmd.Execute(Name.GetLaunchUrl);
            if (result.retCode == 0) {
                MLog.ifo("launch url: {0}", result.retValue);
                launchUrl = result.retValue;
            }
            return launchUrl;
        }
    }
}
