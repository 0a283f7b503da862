using System.IO;
using System.Linq;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.Tutorial;
using ReversiD.Tests.Screens.Tabs;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Screens.Tutorial
{
    // The tutorial: its steps are the bits of the user's tutorial status from the server (Data/Screens/Tutorial).
    public class TutorialTests
    {
        // The deck leader step, still required in the status after the login, comes up over the deck list;
        // its first tap moves from the leader to the deck, its second sends the step's progress and takes
        // the server's new status.
        [Fact]
        public void TheDeckLeaderStepComesUpOverTheDeckListAndItsTapsSendItsProgress()
        {
            using (var tabs = new TabsRun(TabContent.CARD_BOX, "Tutorial"))
            {
                Assert.True(TutorialHelper.RequiredDeckLeader);
                tabs.Tap("deck_btn");
                tabs.Until(() => tabs.Current is DeckListViewController && tabs.Shown<TutorialDeckView>().Count > 0, "the deck leader step");
                tabs.Settle();
                var step = tabs.Shown<TutorialDeckView>().Single();
                var balloons = tabs.Shown<TutorialBalloon>();
                Assert.Equal(new[] { true, false }, balloons.Select(b => b.visible).ToArray());

                tabs.Tap(step);
                Assert.Equal(new[] { false, true }, balloons.Select(b => b.visible).ToArray());
                Assert.DoesNotContain("/api/member/tutorialprogress", tabs.Start.Run.Server.Requests.Select(r => r.Path));

                tabs.Tap(step);
                var sent = tabs.Sent("/api/member/tutorialprogress");
                Assert.Equal((int)TutorialStatusBit.DECK_LEADER, sent["tutorial_no"].AsInt);
                Assert.Equal("1", (string)sent["value"]);
                tabs.Until(() => tabs.Shown<TutorialDeckView>().Count == 0, "the step's end");
                Assert.False(TutorialHelper.RequiredDeckLeader);
            }
        }

        // The server refuses the step's progress with the tutorial's error (errors.tutorial.invalidstep), a system
        // error: it comes up, and once it is closed the game quits, as on every system error; the step stays
        // required.
        [Fact]
        public void ARefusedProgressShowsTheSystemErrorAndTheGameQuits()
        {
            using (var tabs = new TabsRun(TabContent.CARD_BOX, "Tutorial"))
            {
                File.WriteAllText(Path.Combine(tabs.Start.Run.Replies, "api", "member", "tutorialprogress.json"), "{\"status\":\"errors.tutorial.invalidstep\"}");
                tabs.Tap("deck_btn");
                tabs.Until(() => tabs.Shown<TutorialDeckView>().Count > 0, "the deck leader step");
                tabs.Settle();
                var step = tabs.Shown<TutorialDeckView>().Single();
                tabs.Tap(step);
                tabs.Tap(step);

                tabs.Tap(tabs.Shown<AlertButton>().Single().Button.Asset);
                tabs.Until(() => FrameLoop.QuitRequested, "the quit");
                Assert.True(TutorialHelper.RequiredDeckLeader);
            }
        }
    }
}
