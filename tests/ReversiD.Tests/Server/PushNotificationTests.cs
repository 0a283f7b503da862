using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Notifications;
using SimpleJSON;
using Xunit;

namespace ReversiD.Tests.Server
{
    // Push notifications are turned on and off through the server (PushTokenAPI): off sends no token and
    // records the setting once the server has answered; on sends the token that the device's push service
    // gave when the game registered with it (the stand-in's is a fresh one).
    public class PushNotificationTests
    {
        [Fact]
        public void TurningPushOffAndOnIsSentToTheServerWithTheDevicesToken()
        {
            using (var run = new GameServerRun("Push"))
            {
                UserManager.Instance.InitWithSession(GameServerRun.Session("s-push"));
                EnabledNotificationEventArgs result = null;
                System.EventHandler<EnabledNotificationEventArgs> listener = (sender, args) => result = args;
                PushNotificationHelper.EnabledNotificationEvent += listener;
                try
                {
                    PushNotificationHelper.UpdateEnabledNotification(false);
                    Assert.True(run.RunUntil(() => result != null));
                    Assert.Null(result.ErrorMessage);
                    Assert.False(result.Enabled);
                    Assert.False(DeviceSetting.EnabledPushNotification);
                    Assert.Equal("/api/app/pushtoken", run.Server.Requests[0].Path);
                    Assert.False(run.SentData(0).AsObject.HasKey("push_token"));
                    Assert.Equal("s-push", (string)JSON.Parse(run.Server.Requests[0].Data)["session"]);

                    result = null;
                    PushNotificationHelper.UpdateEnabledNotification(true);
                    Assert.True(run.RunUntil(() => result != null));
                    Assert.Null(result.ErrorMessage);
                    Assert.True(result.Enabled);
                    Assert.True(DeviceSetting.EnabledPushNotification);
                    Assert.Equal("/api/app/pushtoken", run.Server.Requests[1].Path);
                    string token = run.SentData(1)["push_token"];
                    Assert.False(string.IsNullOrEmpty(token));
                    Assert.Equal(token, PushNotificationHelper.PushTokenIfEnabled);
                }
                finally
                {
                    PushNotificationHelper.EnabledNotificationEvent -= listener;
                }
            }
        }
    }
}
