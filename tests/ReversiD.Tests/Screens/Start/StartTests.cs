/*
 * Runs the game's start from its first scene through a StartRun and checks how far it gets: held
 * at the security check, through login and download to the Main scene's tabs, or into the passcode
 * input from the login's change device page. FrameLoop.Run adds frames after a stage so late work
 * can still show or misbehave. The server's request log tells which calls were made and in what
 * order. All flattens a display tree so alerts, inputs and buttons can be found anywhere under a
 * node.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Screens.Start
{
    // The start: ApplicationMain in the first scene, then behind its security check the login, the download
    // and the Main scene with its tabs.
    public class StartTests
    {
        [Fact]
        public void TheStartStopsAtTheSecurityCheck()
        {
            using (var start = new StartRun("Start"))
            {
                Assert.True(start.RunToTheSecurityCheck());
                // After 300 more frames the alert must still be up and the server must have seen
                // no request at all, so nothing is sent before the check is passed.
                FrameLoop.Run(300);
                Assert.True(Alert.IsActive);
                Assert.Empty(start.Run.Server.Requests);
            }
        }

        [Fact]
        public void BehindTheSecurityCheck_TheLoginLeadsThroughTheDownloadToTheMainTabs()
        {
            using (var start = new StartRun("Start"))
            {
                start.RunToTheMainScene(() => start.TabBar != null);
                FrameLoop.Run(600);

                Assert.Equal(TabContent.PVP_BATTLE, start.TabBar.SelectedTabContent);
                Assert.True(start.TabBar.IsTop);
                Assert.Equal("Stand-in Player", UserManager.Instance.User.Username);
                var paths = start.Run.Server.Requests.Select(r => r.Path).ToList();
                // The uuid login request has to come before the user data request in the log.
                Assert.True(paths.IndexOf("/api/auth/uuid") < paths.IndexOf("/api/member/getuserdata"));
                Assert.Contains("/Android/tips/tips", paths);
            }
        }

        // The login's change device page opens the passcode input (the page's call); its close button takes the
        // input away, and the keyboard that a tap on a field opened closes with it.
        [Fact]
        public void TheLoginsPasscodeInputFromTheChangeDevicePageCloses()
        {
            using (var start = new StartRun("Start"))
            {
                Assert.True(start.RunToTheSecurityCheck());
                start.StartBehindTheCheck();
                start.Tap("changeDevice_btn");
                Assert.True(start.Run.RunUntil(() => Object.FindObjectOfType<WebViewBehaviour>() != null));
                // The page's JS callback is called directly with its message, as the change device
                // page would call it.
                Object.FindObjectOfType<WebViewBehaviour>().FromJSCallback("newDeviceUsePasscord");
                var alert = All(start.Stage).OfType<InputPasscodeAlert>().Single();
                var input = All(alert).OfType<InputTextView>().First();
                StartRun.Tap(input);
                // The keyboard is read from the private mKeyboard field by reflection, because the
                // test checks its active flag after the input has gone.
                var keyboard = (TouchScreenKeyboard)typeof(InputTextView).GetField("mKeyboard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(input);
                Assert.True(keyboard.active);
                StartRun.Tap(All(alert).Last(o => o.name == "close_btn"));
                // A null parent shows that the alert was taken off the display list.
                Assert.Null(alert.parent);
                Assert.False(keyboard.active);
            }
        }

        /// <summary>
        /// Yields the node itself, then recurses depth-first into each child in index order;
        /// anything that is not a container has no children. For a container A holding B and C, the
        /// order is A, B, C, so Last picks the deepest, latest match.
        /// </summary>
        static IEnumerable<DisplayObject> All(DisplayObject shown)
        {
            var container = shown as DisplayObjectContainer;
            return new[] { shown }.Concat(Enumerable.Range(0, container == null ? 0 : container.numChildren).SelectMany(i => All(container.getChildAt(i))));
        }
    }
}
