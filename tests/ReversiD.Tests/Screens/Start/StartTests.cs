using System.Linq;
using BraleZo.ReversiD.Main.Models;
using Xunit;

namespace ReversiD.Tests.Screens.Start
{
    public class StartTests
    {
        [Fact]
        public void BehindTheSecurityCheck_TheLoginLeadsThroughTheDownloadToTheMainTabs()
        {
            using (var start = new StartRun("Start"))
            {
                Assert.True(start.RunToTheSecurityCheck());
                start.StartBehindTheCheck();
                Assert.True(start.Run.RunUntil(() => start.Login != null || start.Failure != null));
                Assert.True(start.Failure == null, start.Failure);
                start.Login.SelectStart();
                Assert.True(start.Run.RunUntil(() => start.TabBar != null || start.Failure != null, 60), start.Failure + "\n" + string.Join("\n", start.Run.Server.Requests.Select(r => r.Path)));
                Assert.True(start.Failure == null, start.Failure);
                UnityEngine.FrameLoop.Run(600);
                Assert.Equal(TabContent.PVP_BATTLE, start.TabBar.SelectedTabContent);
                Assert.True(start.TabBar.IsTop);
                Assert.Equal("Stand-in Player", UserManager.Instance.User.Username);
            }
        }
    }
}
