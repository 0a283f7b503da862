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
            sample.gameObject.SendMessage("OnApplicationPause", false);
            Assert.True(Sdk.Pump(() => mAds.ReceivedSince(mark).Count == 2));

            var analytics = mAds.ReceivedSince(mark).Select(r => r.Json["params"]["analytics"]).ToList();
            Assert.Equal(("_LAUNCH", "u1234567", "1"), ((string)analytics[0]["event_id"], (string)analytics[0]["uid"], (string)analytics[0]["payload"]["player_grade"]));
            Assert.Equal(("_RESUME", "u1234567"), ((string)analytics[1]["event_id"], (string)analytics[1]["uid"]));
        }
    }
}
