using System.Linq;
using Ixdalor.Ad;
using Ixdalor.Core.Base.Bridge;
using Ixdalor.Core.Base.Ui.Mock;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Ixdalor
{
    // The ad views show native web views and alerts. On a device (no native side can be had here) the test
    // sends what native code would: a page's command links (ngcore:...), a dismiss, a pressed button.
    public class AdViewTests : IxdalorTest
    {
        /// <summary>
        /// No platform is given, so the base class runs these tests as "IPhonePlayer", where views
        /// wait for native messages.
        /// </summary>
        public AdViewTests(AdServerFixture ads) : base(ads)
        {
        }

        /// <summary>
        /// Sdk.View takes the last matching object, so a view of the same class left by an earlier
        /// step or test never receives the message.
        /// </summary>
        private static void PageSends(string viewClass, string link)
        {
            Sdk.View<WebViewObj>(viewClass).gameObject.SendMessage("HandleOnShouldOverrideUrl", link);
        }

        [Fact]
        public void IconListAndPopup_ShowWhenThePageSaysSo_AndTimeOutWhenItSaysNothing()
        {
            // The icon list shows only from its OnReceiveAd handler, so IsShowing stays false
            // until the page's finish-loading link arrives.
            var icons = new AdIconListView(FrameId.A);
            icons.OnReceiveAd += ad => icons.Show(AdIconListView.BannerPosition.Top);
            icons.LoadAd();
            Assert.False(icons.IsShowing());
            PageSends("AdIconListView", "ngcore:/promotion_did_finish_loading#should_open_dialog=1");
            Assert.True(icons.IsShowing());
            icons.Hide();
            Assert.False(icons.IsShowing());

            var popup = new AdPopupDialog(FrameId.B);
            AdError error = null;
            popup.OnReceiveAd += ad => Assert.Fail("no ad was sent");
            popup.OnFailedToReceiveAd += (ad, e) => error = e;
            popup.LoadAd();
            // The page finishes loading but never sends a command link, so the popup can only fail
            // by its own timer.
            Sdk.View<WebViewObj>("AdPopupDialog").gameObject.SendMessage("HandleOnPageFinished", "http://ads.example/popup");
            // Runs at most 240 frames and stops as soon as the failure handler has set the error.
            FrameLoop.Run(() => error != null, 60 * 4);   // 3 s of game time
            // A silent page is reported as a network error with code 408, and OnReceiveAd must
            // never fire.
            Assert.Equal((ErrorType.NETWORK_ERROR, 408), (error.ErrorType, error.Code));
        }

        [Fact]
        public void IconList_DismissedByTheNativeSide_IsNoLongerShowing()
        {
            var icons = new AdIconListView(FrameId.A);
            icons.OnReceiveAd += ad => icons.Show(AdIconListView.BannerPosition.Top);
            icons.LoadAd();
            PageSends("AdIconListView", "ngcore:/promotion_did_finish_loading#should_open_dialog=1");
            Assert.True(icons.IsShowing());
            // The message name is used exactly as the view object handles it.
            Sdk.View<WebViewObj>("AdIconListView").gameObject.SendMessage("HandleOnDismis", "");
            Assert.False(icons.IsShowing());
        }

        [Fact]
        public void WallAndOfferwall_ShowAndCloseOnThePagesCommand_OfferwallCountsItsAds()
        {
            var wall = new AdWall(FrameId.C);
            bool left = false, dismissed = false;
            wall.OnLeaveApplication = ad => left = true;
            wall.OnDismissScreen = ad => dismissed = true;
            wall.Show();
            Assert.True(wall.IsShowing());
            // The page's dismiss command carries an sdk_out link, which fires both the leave and
            // the dismiss handlers before the next line, with no frames run.
            PageSends("AdWall", "ngcore:/dismiss_window#sdk_out=http%3A%2F%2Fads.example%2Fstore");
            Assert.True(left && dismissed);
            Assert.False(wall.IsShowing());

            // Taken before the offerwall exists, so ReceivedSince sees only the offerwall's own
            // requests.
            int mark = mAds.Server.Received.Count;
            var offerwall = new AdOfferwall(FrameId.C) { TrackingId = "u1234567" };
            int? count = null;
            offerwall.GetNumberOfAds(n => count = n, e => Assert.Fail(e.ToString()));
            Assert.True(Sdk.Pump(() => count != null));
            Assert.Equal(4, count);
            // Single also checks that getting the count costs exactly one request. FrameId.C is
            // sent as frameId "2".
            var param = mAds.ReceivedSince(mark).Single().Json["params"];
            Assert.Equal(("promotionCount.get", "2", "offerWall"), ((string)mAds.ReceivedSince(mark)[0].Json["method"], (string)param["frameId"], (string)param["adType"]));
            offerwall.Show();
            Assert.True(offerwall.IsShowing());
        }

        [Fact]
        public void TextDialog_ShowsTheLoadedAd_AndItsProceedButtonFiresTheClick()
        {
            int mark = mAds.Server.Received.Count;
            var text = new AdTextDialog(FrameId.B);
            bool received = false, dismissed = false, left = false;
            text.OnReceiveAd += ad => { received = true; text.Show(); };
            text.OnFailedToReceiveAd += (ad, e) => Assert.Fail(e.ToString());
            text.OnDismissScreen += ad => dismissed = true;
            text.OnLeaveApplication = ad => left = true;
            text.LoadAd();
            Assert.True(Sdk.Pump(() => received));

            var alert = Sdk.View<AlertDialogObj>("AlertDialog");
            // The text dialog counts as showing only after the alert reports that it appeared.
            alert.gameObject.SendMessage("HandleOnAlertAppear", "");
            Assert.True(text.IsShowing());
            alert.gameObject.SendMessage("HandleOnAlertDismiss", "Play");   // the proceed button of the ad
            // Pressing the proceed button sends promotion.fireClick, so leaving the app waits on
            // the server's answer.
            Assert.True(Sdk.Pump(() => left));
            Assert.True(dismissed);

            var calls = mAds.ReceivedSince(mark).Select(r => r.Json).ToList();
            // Exactly two requests were sent, the ad's load and then its click, in that order.
            // FrameId.B is sent as "1".
            Assert.Equal(new[] { "promotion.get", "promotion.fireClick" }, calls.Select(c => (string)c["method"]));
            Assert.Equal(("textDialog", "1"), ((string)calls[0]["params"]["adType"], (string)calls[0]["params"]["frameId"]));
            var click = calls[1]["params"];
            // adId "ad-102" and campaignId "c-8" come from the loaded ad in the test data files.
            Assert.Equal(("ad-102", "c-8", "1", "textDialog"), ((string)click["adId"], (string)click["campaignId"], (string)click["frameId"], (string)click["adType"]));
        }

        [Fact]
        public void PrivacyPolicy_LeavesTheAppForALinkAndReportsItsDismissal()
        {
            // The privacy policy dialog takes no frame id and loads nothing before Show.
            var policy = new AdPrivacyPolicyDialog();
            bool left = false, dismissed = false;
            policy.OnLeaveApplication += d => left = true;
            policy.OnDismissScreen += d => dismissed = true;
            policy.Show();
            // An out link leaves the app without closing the dialog. Its dismissal comes only from
            // the native dismiss message.
            PageSends("AdPrivacyPolicyDialog", "ngcore:/out#url=http%3A%2F%2Fads.example%2Fprivacy");
            Assert.True(left);
            Sdk.View<WebViewObj>("AdPrivacyPolicyDialog").gameObject.SendMessage("HandleOnDismis", "");
            Assert.True(dismissed);
        }
    }

    // In the editor the SDK shows its views as mock windows (Ixdalor.Core.Base.Ui.Mock) instead of native ones.
    public class AdEditorViewTests : IxdalorTest
    {
        /// <summary>
        /// "OSXEditor" makes the SDK show mock windows, so no native messages are sent here.
        /// </summary>
        public AdEditorViewTests(AdServerFixture ads) : base(ads, "OSXEditor")
        {
        }

        [Fact]
        public void InTheEditor_AdViewsShowAsMockWindows()
        {
            var icons = new AdIconListView(FrameId.A);
            icons.OnReceiveAd += ad => icons.Show(AdIconListView.BannerPosition.Bottom);
            icons.LoadAd();
            // In the editor the icon list shows right after LoadAd, with no page and no frames
            // run.
            Assert.True(icons.IsShowing());
            Assert.NotNull(Object.FindObjectOfType<MockNotificationWindow>());
            icons.Hide();
            // The mock window is gone only after a frame has run following Hide.
            FrameLoop.Tick();
            Assert.Null(Object.FindObjectOfType<MockNotificationWindow>());

            var wall = new AdWall(FrameId.C);
            bool dismissed = false;
            wall.OnDismissScreen = ad => dismissed = true;
            wall.Show();
            Assert.False(wall.IsShowing());   // under the alert that says it appeared
            // Pressing OK on the mock alert, then one frame, removes the alert and leaves the wall
            // showing without a dismissal.
            Object.FindObjectOfType<MockDialog>().Press("OK");
            FrameLoop.Tick();
            Assert.Null(Object.FindObjectOfType<MockDialog>());
            Assert.True(wall.IsShowing());
            Assert.False(dismissed);
        }
    }
}
