/*
 * Tests that AdLogger's static calls become the ad server requests the game relies on, and that a
 * failing launch does not hold the game up. SendLaunch reports through a callback. Resume and
 * first play take none, so the test waits on the count of received requests instead.
 */
using System.Linq;
using BraleZo.ReversiD.Logger;
using Xunit;

namespace ReversiD.Tests.Ixdalor
{
    // The game's own calls into the ad SDK (BraleZo.ReversiD.Logger.AdLogger), on a device.
    public class AdLoggerTests : IxdalorTest
    {
        public AdLoggerTests(AdServerFixture ads) : base(ads)
        {
        }

        [Fact]
        public void TheGamesLaunchResumeAndTutorialEvents_ReachTheAdServer()
        {
            int mark = mAds.Server.Received.Count;
            bool launched = false;
            AdLogger.SendLaunch("42", () => launched = true);
            Assert.True(Sdk.Pump(() => launched));
            AdLogger.SendResume("42");
            AdLogger.SendStartFirstPlay();
            // Three requests since the mark: launch, resume and the first-play event, recorded in
            // that order.
            Assert.True(Sdk.Pump(() => mAds.ReceivedSince(mark).Count == 3));

            var sent = mAds.ReceivedSince(mark).Select(r => r.Json).ToList();
            Assert.Equal(("app.fireInstall", "_LAUNCH", "42"), ((string)sent[0]["method"], (string)sent[0]["params"]["analytics"]["event_id"], (string)sent[0]["params"]["analytics"]["uid"]));
            Assert.Equal(("app.fireInstall", "_RESUME", "42"), ((string)sent[1]["method"], (string)sent[1]["params"]["analytics"]["event_id"], (string)sent[1]["params"]["analytics"]["uid"]));
            // First play is sent as a flat analytics post with event_id tutorial_start, not
            // through app.fireInstall.
            Assert.Equal("tutorial_start", (string)sent[2]["event_id"]);
        }

        [Fact]
        public void AFailingLaunch_IsTriedFiveTimes_ThenTheGameGoesOn()
        {
            mAds.Answer("app.fireInstall.json", "{ \"status\": 500, \"result\": {} }");
            int mark = mAds.Server.Received.Count;
            bool goneOn = false;
            AdLogger.SendLaunch("42", () => goneOn = true);
            Assert.True(Sdk.Pump(() => goneOn));   // a retry each 3 s of game time
            // By the time the launch callback has run, five fireInstall attempts have been
            // counted.
            Assert.Equal(5, mAds.ReceivedSince(mark).Count(r => (string)r.Json["method"] == "app.fireInstall"));
        }
    }
}
