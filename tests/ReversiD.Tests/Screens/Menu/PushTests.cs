using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace ReversiD.Tests.Screens.Menu
{
    // Push notifications: the device's messaging service (the stand-in) hands the game a notification it
    // received, as the plug-in raises it.
    public class PushTests
    {
        // A notification opened while the game runs tells the server which push was read.
        [Fact]
        public void APushReceivedInTheGameIsReportedReadToTheServer()
        {
            using (var menu = new MenuRun())
            {
                var received = (System.Action<Dictionary<string, object>>)typeof(GoogleCloudMessagingManager)
                    .GetField("notificationReceivedEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                received(new Dictionary<string, object> { { "push_id", "p9" }, { "message", "Your stamina is full" } });

                menu.Tabs.Until(() => menu.Tabs.Start.Run.Server.Requests.Any(r => r.Path == "/api/member/readpush"), "the read push");
                Assert.Equal("p9", (string)menu.Tabs.Sent("/api/member/readpush")["push_id"]);
            }
        }
    }
}
