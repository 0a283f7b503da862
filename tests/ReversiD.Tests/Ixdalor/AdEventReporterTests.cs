/*
 * Tests AdEventReporter's sends of launch, resume, custom, analytics and billing events, and its
 * queue of events that failed, by reading the JSON the test ad server received. Each test marks
 * the server's received count first and inspects only later requests. Callbacks set locals, and
 * Sdk.Pump is asserted true on them before the next send, so the order of sends is also the order
 * of the recorded requests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Ixdalor.Ad;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Ixdalor
{
    // On a device the reporter sends each event to the ad server (in the editor it answers at once).
    public class AdEventReporterTests : IxdalorTest
    {
        public AdEventReporterTests(AdServerFixture ads) : base(ads)
        {
        }

        /// <summary>
        /// Sets the user id and one payload entry, then returns the same event so it can wrap a
        /// constructor inline. The generic keeps the caller's event type, so the result can be
        /// passed straight to the typed Send methods.
        /// </summary>
        private static T WithPayload<T>(T e) where T : AnalyticsEvent
        {
            e.UserId = "u1234567";
            e.PutPayload("player_level", "10");
            return e;
        }

        [Fact]
        public void LaunchResumeAndCustomEvents_AreFiredAtTheApi()
        {
            int mark = mAds.Server.Received.Count;
            var reporter = new AdEventReporter();
            (bool browser, string url)? launched = null;
            bool resumed = false, custom = false;
            // The launch callback receives a browser flag and a URL; storing them as a nullable
            // tuple gives the pump something to wait on.
            reporter.SendLaunchEvent(WithPayload(new LaunchEvent()), (browser, url) => launched = (browser, url), e => Assert.Fail(e.ToString()));
            Assert.True(Sdk.Pump(() => launched != null));
            reporter.SendAnalyticsEvent(WithPayload(new ResumeEvent()), () => resumed = true, e => Assert.Fail(e.ToString()));
            Assert.True(Sdk.Pump(() => resumed));
            var tutorial = new CustomEvent("TUTORIAL_COMPLETE");
            reporter.SendCustomEvent(tutorial, () => custom = true, e => Assert.Fail(e.ToString()));
            Assert.True(Sdk.Pump(() => custom));

            Assert.Equal((true, "http://ads.example/track/launch"), launched);
            Assert.True(reporter.IsCustomEventSent(tutorial));

            var calls = mAds.ReceivedSince(mark).Select(r => r.Json).ToList();
            // Launch and resume both go to app.fireInstall and are told apart only by the
            // analytics event_id, _LAUNCH or _RESUME.
            Assert.Equal(new[] { "app.fireInstall", "app.fireInstall", "app.fireCustomEvent" }, calls.Select(c => (string)c["method"]));
            JsonNode launch = calls[0]["params"], resume = calls[1]["params"], customCall = calls[2]["params"];
            Assert.True((bool)launch["isFirstLaunch"]);
            // Launch analytics carry src_type PC, while the custom event and the plain analytics
            // event in the next test carry GC.
            Assert.Equal(("_LAUNCH", "u1234567", "10", "PC"), ((string)launch["analytics"]["event_id"], (string)launch["analytics"]["uid"],
                (string)launch["analytics"]["payload"]["player_level"], (string)launch["analytics"]["src_type"]));
            Assert.Equal("_RESUME", (string)resume["analytics"]["event_id"]);
            // A custom event's name is sent twice: as the call's eventId and as its analytics
            // event_id.
            Assert.Equal(("TUTORIAL_COMPLETE", "TUTORIAL_COMPLETE", "GC"), ((string)customCall["eventId"],
                (string)customCall["analytics"]["event_id"], (string)customCall["analytics"]["src_type"]));
        }

        [Fact]
        public void AnalyticsAndBillingEvents_ArePostedWithTheRegisteredProduct()
        {
            int mark = mAds.Server.Received.Count;
            var reporter = new AdEventReporter();
            bool registered = false, analytics = false, billed = false;
            reporter.RegisterBillingProduct(new IAPBillingProduct("gem_pack", 0.99M, "USD", "$0.99"), () => registered = true, e => Assert.Fail(e.ToString()));
            // No pump is needed here: registration calls back before it returns. The billing event
            // sent below is expected to carry this product's price, currency and formatted price.
            Assert.True(registered);
            reporter.SendAnalyticsEvent(WithPayload(new AnalyticsEvent("ANALYTICS_SAMPLE")), () => analytics = true, e => Assert.Fail(e.ToString()));
            Assert.True(Sdk.Pump(() => analytics));
            reporter.SendBillingEvent(WithPayload(new IAPBillingEvent("T-1", "gem_pack", 2)), () => billed = true, e => Assert.Fail(e.ToString()));
            Assert.True(Sdk.Pump(() => billed));

            var posts = mAds.ReceivedSince(mark);
            // Analytics and billing events are posted to the root path as flat JSON, without the
            // method and params wrapper of the fireInstall calls.
            Assert.All(posts, p => Assert.Equal("/", p.Path));
            JsonNode sample = posts[0].Json, billing = posts[1].Json;
            Assert.Equal(("ANALYTICS_SAMPLE", "GC", "u1234567"), ((string)sample["event_id"], (string)sample["src_type"], (string)sample["uid"]));
            // The billing event itself names only the product id and quantity; the price fields
            // checked on the next line match the product registered above.
            Assert.Equal(("_BILLING", "PC", "IAP", "gem_pack", "T-1", 2), ((string)billing["event_id"], (string)billing["src_type"],
                (string)billing["billing_method"], (string)billing["billing_product_id"], (string)billing["billing_transaction_id"], (int)billing["billing_quantity"]));
            Assert.Equal((0.99M, "USD", "$0.99"), ((decimal)billing["billing_price"], (string)billing["billing_price_locale"], (string)billing["billing_formatted_price"]));
        }

        [Fact]
        public void AFailedSend_IsQueuedAndResent()
        {
            List<AdEventReporter.ResentEventResult> results = null;
            // Draining what is already queued first means the later resend sees only this test's
            // event, so Assert.Single holds.
            AdEventReporter.TryToResendQueuedEvents(r => results = r);   // what earlier runs left
            Assert.True(Sdk.Pump(() => results != null));

            // Until mAds.Reset, the analytics endpoint answers status 500, which reaches the
            // failure callback as SERVER_ERROR with code 500.
            mAds.Answer("analytics.json", "{ \"status\": 500, \"body\": { \"message\": \"down\" } }");
            int mark = mAds.Server.Received.Count;
            var sample = WithPayload(new AnalyticsEvent("ANALYTICS_SAMPLE"));
            AdError error = null;
            new AdEventReporter().SendAnalyticsEvent(sample, () => Assert.Fail("the server is down"), e => {
                error = e;
                // Queueing is the caller's job: the failure callback enqueues the event itself.
                AdEventReporter.EnqueueUnsentEvent(sample);
            });
            Assert.True(Sdk.Pump(() => error != null));
            Assert.Equal((ErrorType.SERVER_ERROR, 500), (error.ErrorType, error.Code));

            mAds.Reset();
            results = null;
            AdEventReporter.TryToResendQueuedEvents(r => results = r);
            Assert.True(Sdk.Pump(() => results != null));
            var resent = Assert.Single(results);
            // The single resent event is marked a success and is the same event, matched by
            // RequestId.
            Assert.True(resent.isSuccess);
            Assert.Equal(sample.RequestId, ((AnalyticsEvent)resent.adEvent).RequestId);

            var posts = mAds.ReceivedSince(mark);
            // The two posts since the mark are the failed send and the resend. Both carry the
            // event's req_id, so the resend reuses the id instead of making a new one.
            Assert.Equal(2, posts.Count);
            Assert.All(posts, p => Assert.Equal(sample.RequestId, (string)p.Json["req_id"]));

            results = null;
            AdEventReporter.TryToResendQueuedEvents(r => results = r);
            Assert.True(Sdk.Pump(() => results != null));
            // A successful resend leaves the queue empty, so a further call reports no events.
            Assert.Empty(results);
        }
    }

    // In the editor the SDK keeps its preferences (the reporter's launch already reported) in files: a saved
    // value is read back by the next reporter, so a launch is reported as the first only once.
    public class AdEditorPreferencesTests : IxdalorTest
    {
        /// <summary>
        /// The "OSXEditor" argument puts these tests in the editor case described above.
        /// </summary>
        public AdEditorPreferencesTests(AdServerFixture ads) : base(ads, "OSXEditor")
        {
        }

        [Fact]
        public void InTheEditor_SavedPreferencesAreReadBack()
        {
            string value = System.Guid.NewGuid().ToString("N");
            var saved = new global::Ixdalor.Core.Base.Util.SharedPreferences("Tests");
            saved.SetString("saved", value);
            Assert.True(saved.Save());
            // A new SharedPreferences with the same name reads the value back, so the save reached
            // storage shared between instances. A fresh GUID keeps a value left by an earlier run
            // from passing the test.
            Assert.Equal(value, new global::Ixdalor.Core.Base.Util.SharedPreferences("Tests").GetString("saved"));
        }

        [Fact]
        public void AKeyRemovedAgainAfterASaveStaysRemoved()
        {
            var prefs = new global::Ixdalor.Core.Base.Util.SharedPreferences("Tests");
            prefs.SetString("removed", "1");
            prefs.Remove("removed");
            Assert.True(prefs.Save());
            // Removing a key that is already saved as removed must still save successfully, and
            // reading it then gives string.Empty.
            prefs.Remove("removed");
            Assert.True(prefs.Save());
            Assert.Equal(string.Empty, new global::Ixdalor.Core.Base.Util.SharedPreferences("Tests").GetString("removed"));
        }
    }
}
