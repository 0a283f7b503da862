using BraleZo.ReversiD.Main.Notifications;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Server
{
    // A local notification is registered from its setting in the static data: it is scheduled with the
    // device's notification manager and kept in PlayerPrefs, so that Unregister can cancel it.
    public class NotificationTests
    {
        [Fact]
        public void TheWeeklyReminderIsScheduledFromStaticDataAndCancelled()
        {
            using (var run = new GameServerRun("StaticData"))
            {
                bool registered = false;
                var api = new GetStaticDataAPI();
                api.RegisterCallback((sender, data) => { StaticData.Instance.RegisterStaticData(data); registered = true; }, (sender, error) => { });
                api.Send();
                Assert.True(run.RunUntil(() => registered));

                var reminder = WeeklyRemindNotification.Instance;
                reminder.Unregister();
                reminder.RegisterIfRequired();

                var saved = JSON.Parse(PlayerPrefs.GetString("_WeeklyRemindNotification_", string.Empty));
                Assert.False(string.IsNullOrEmpty((string)saved["data"]));
                Assert.Equal("weekly", reminder.pushId);

                // Not fired yet: Unregister cancels it and forgets it.
                Assert.False(reminder.Unregister());
                Assert.False(PlayerPrefs.HasKey("_WeeklyRemindNotification_"));
            }
        }
    }
}
