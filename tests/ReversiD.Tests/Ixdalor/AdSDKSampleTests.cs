/*
 * Tests the AdSDKSample component the way a scene and a player use it. Adding it to a GameObject
 * sends its launch, a resumed app sends a resume, and its GUI buttons send the custom and billing
 * events. Each step waits until the server has one more request, so the indexes into ReceivedSince
 * follow the order of those steps.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Ixdalor
{
    // The SDK's sample screen (AdSDKSample), started as a scene starts it, on a device.
    public class AdSDKSampleTests : IxdalorTest
    {
        public AdSDKSampleTests(AdServerFixture ads) : base(ads)
        {
        }

        [Fact]
        public void TheSampleScreen_ReportsItsLaunch_AndItsResumeWhenTheAppComesBack()
        {
            int mark = mAds.Server.Received.Count;
            var sample = new GameObject("AdSDKSample").AddComponent<AdSDKSample>();
            Assert.True(Sdk.Pump(() => mAds.ReceivedSince(mark).Count == 1));
            // In Unity, OnApplicationPause with false means the app has come back, and the sample
            // answers it with the resume event.
            sample.gameObject.SendMessage("OnApplicationPause", false);
            Assert.True(Sdk.Pump(() => mAds.ReceivedSince(mark).Count == 2));

            var analytics = mAds.ReceivedSince(mark).Select(r => r.Json["params"]["analytics"]).ToList();
            Assert.Equal(("_LAUNCH", "u1234567", "1"), ((string)analytics[0]["event_id"], (string)analytics[0]["uid"], (string)analytics[0]["payload"]["player_grade"]));
            Assert.Equal(("_RESUME", "u1234567"), ((string)analytics[1]["event_id"], (string)analytics[1]["uid"]));
        }

        // The player presses the sample's buttons: the custom event, then the billing product and the billing
        // event, which carries that product (off Android, an IAP in dollars).
        [Fact]
        public void TheSamplesEventButtons_SendTheCustomEventAndTheBillingOfTheProductRegistered()
        {
            int mark = mAds.Server.Received.Count;
            new GameObject("AdSDKSample").AddComponent<AdSDKSample>();
            Assert.True(Sdk.Pump(() => mAds.ReceivedSince(mark).Count == 1));   // its launch
            foreach (var button in new[] { "CustomEvent", "BillingProduct", "BillingEvent" })
            {
                // A frame is ticked after each press, so each button is handled before the next is
                // pressed.
                GUI.Press(button);
                FrameLoop.Tick();
            }
            // Three requests in all means the product button sent none of its own, so the custom
            // event is at index 1 and the billing event at 2.
            Assert.True(Sdk.Pump(() => mAds.ReceivedSince(mark).Count == 3));

            var custom = mAds.ReceivedSince(mark)[1].Json;
            Assert.Equal(("app.fireCustomEvent", "TUTORIAL_COMPLETE"), ((string)custom["method"], (string)custom["params"]["eventId"]));
            var billing = mAds.ReceivedSince(mark)[2].Json;
            Assert.Equal(("_BILLING", "IAP", "productId", "TransactionId", "USD"), ((string)billing["event_id"], (string)billing["billing_method"],
                (string)billing["billing_product_id"], (string)billing["billing_transaction_id"], (string)billing["billing_price_locale"]));
            Assert.Equal(0.99M, (decimal)billing["billing_price"]);
        }
    }
}
