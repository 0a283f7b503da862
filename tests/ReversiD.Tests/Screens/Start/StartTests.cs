using System.Linq;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Models;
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
                Assert.True(paths.IndexOf("/api/auth/uuid") < paths.IndexOf("/api/member/getuserdata"));
                Assert.Contains("/Android/tips/tips", paths);
            }
        }
    }
}
