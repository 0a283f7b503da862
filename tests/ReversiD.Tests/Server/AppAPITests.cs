/*
 * Sends real API objects through a GameServerRun and checks each way AppAPI can end a call: a
 * parsed model, a parsed list, an error status given to the failure callback, maintenance and
 * session expiry raised as static events instead of callbacks, and resending when a reply is
 * missing. Each test registers its callbacks, calls Send, then polls with RunUntil, because
 * replies arrive over later frames. The server's Requests log shows what was sent and how often,
 * and deleting a reply file under run.Replies makes that path fail. Handlers added to AppAPI's
 * static events are removed in finally, so they cannot reach later tests.
 */
using System;
using System.IO;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using Xunit;

namespace ReversiD.Tests.Server
{
    // AppAPI sends each call as the game does (the envelope zipped and encoded) to the game server stand-in,
    // decodes the reply, and hands the model, the list or the error to the caller, or raises its event.
    public class AppAPITests
    {
        [Fact]
        public void AModelReplyIsParsedAndHandedToTheCallback()
        {
            using (var run = new GameServerRun("AppAPI"))
            {
                ImmutableClassMatchModel model = null;
                var api = new GetClassInfoAPI(GameServerRun.Session("s-1"));
                api.RegisterCallback((sender, received) => model = received, (sender, error) => { });
                api.Send();

                // RunUntil returns false when the condition is never met, hence the Assert.True
                // around it.
                Assert.True(run.RunUntil(() => model != null));
                Assert.Equal(ClassMatchId.GO_2, model.ClassId);
                Assert.Equal(3, model.Star);
                Assert.Equal(10, model.MaxCombo);
                // LastServerTime is static on AppAPI, so it is read after the reply that set it.
                Assert.Equal(1700000000000d, AppAPI.LastServerTime);

                // The stand-in decoded what the game sent: the envelope with the session.
                var request = run.Server.Requests[0];
                Assert.Equal("/api/member/getclassinfo", request.Path);
                // The request data is parsed with SimpleJSON; its session must be the one handed
                // to GameServerRun.Session.
                var envelope = SimpleJSON.JSON.Parse(request.Data);
                Assert.Equal("s-1", (string)envelope["session"]);
                Assert.Equal("2.3.1", (string)envelope["version"]);
            }
        }

        [Fact]
        public void AListReplyBecomesTheListModel()
        {
            using (var run = new GameServerRun("AppAPI"))
            {
                ImmutableVCItemListModel list = null;
                var api = new VCItemListAPI(GameServerRun.Session("s-1"));
                api.RegisterCallback((sender, received) => list = received, (sender, error) => { });
                api.Send();

                Assert.True(run.RunUntil(() => list != null));
                // Count is 2 and ContinueGameItem is null: the list holds only the item kinds the
                // reply gives, and an absent kind reads as null.
                Assert.Equal(2, list.Count);
                Assert.Equal("Stamina", list.RecoveryStaminaItem.Name);
                Assert.True(list.RecoveryStaminaItem.Available);
                Assert.Equal(10, list.AddMaxBoxSlotItem.Price);
                Assert.Null(list.ContinueGameItem);
            }
        }

        [Fact]
        public void AnErrorStatusReachesTheFailureCallbackWithItsMessage()
        {
            using (var run = new GameServerRun("AppAPI"))
            {
                APIError failure = null;
                bool succeeded = false;
                var api = new VCBalanceAPI(GameServerRun.Session("s-1"));
                // The success callback takes the paid and free amounts; succeeded must stay false,
                // showing that only the failure path ran.
                api.RegisterCallback((sender, paid, free) => succeeded = true, (sender, error) => failure = error);
                api.Send();

                Assert.True(run.RunUntil(() => failure != null));
                Assert.False(succeeded);
                Assert.Equal(APIStatus.ERRORS_MEMBER_NOUSER, failure.Status);
                // A system error shows the table's text with the status name after it.
                Assert.EndsWith("\n\n[ERRORS_MEMBER_NOUSER]", failure.Message);
                // One request only: an error status is handed on as it is and not sent again,
                // unlike a failed send.
                Assert.Single(run.Server.Requests);
            }
        }

        [Fact]
        public void MaintenanceRaisesItsEventWithTheServersMessageAndNoCallback()
        {
            using (var run = new GameServerRun("AppAPI"))
            {
                APIAppMaintenanceEventArgs maintenance = null;
                bool called = false;
                EventHandler<APIAppMaintenanceEventArgs> handler = (sender, args) => maintenance = args;
                AppAPI.AppMaintenanceEvent += handler;
                try
                {
                    // The maintenance reply comes as plain text, which AppAPI takes only for maintenance.
                    var api = new NewsCheckAPI(GameServerRun.Session("s-1"));
                    api.RegisterCallback(sender => called = true, (sender, error) => called = true);
                    api.Send();

                    Assert.True(run.RunUntil(() => maintenance != null));
                    Assert.Equal(APIStatus.ERRORS_MAINTENANCE, maintenance.APIError.Status);
                    Assert.Equal("Back at 15:00.", maintenance.APIError.Message);
                    // A further 0.2 of running with a never-true condition gives a late callback
                    // time to show up; the result is ignored on purpose.
                    run.RunUntil(() => false, 0.2);
                    Assert.False(called);
                }
                finally
                {
                    AppAPI.AppMaintenanceEvent -= handler;
                }
            }
        }

        [Fact]
        public void AnExpiredSessionRaisesItsEventInsteadOfTheFailureCallback()
        {
            using (var run = new GameServerRun("AppAPI"))
            {
                APISessionExpiredEventArgs expired = null;
                APIError failure = null;
                EventHandler<APISessionExpiredEventArgs> handler = (sender, args) => expired = args;
                AppAPI.SessionExpiredEvent += handler;
                try
                {
                    var api = new GiftBoxCheckAPI(GameServerRun.Session("s-1"));
                    api.RegisterCallback(sender => { }, (sender, error) => failure = error);
                    api.Send();

                    Assert.True(run.RunUntil(() => expired != null));
                    // The event carries the API object that was sent, so a handler can tell which
                    // call's session expired.
                    Assert.Same(api, expired.API);
                    Assert.Equal(APIStatus.ERRORS_SESSION_EXPIRED, expired.APIError.Status);
                    // failure stays null: an expired session goes to the event and never to the
                    // failure callback.
                    Assert.Null(failure);
                }
                finally
                {
                    AppAPI.SessionExpiredEvent -= handler;
                }
            }
        }

        [Fact]
        public void AFailedSendIsRetriedAfterASecond()
        {
            using (var run = new GameServerRun("AppAPI"))
            {
                // No reply yet: the stand-in answers 404 and AppAPI tries again.
                var reply = Path.Combine(run.Replies, "api", "member", "getclassinfo.json");
                // The reply text is kept in memory and its file deleted, so the first send misses.
                // It is written back once that request is logged, so the retry finds it.
                var text = File.ReadAllText(reply);
                File.Delete(reply);

                ImmutableClassMatchModel model = null;
                var api = new GetClassInfoAPI(GameServerRun.Session("s-1"));
                api.RegisterCallback((sender, received) => model = received, (sender, error) => { });
                api.Send();

                Assert.True(run.RunUntil(() => run.Server.Requests.Count == 1));
                File.WriteAllText(reply, text);

                Assert.True(run.RunUntil(() => model != null));
                // Exactly two requests: the failed first send and the retry that succeeded.
                Assert.Equal(2, run.Server.Requests.Count);
                Assert.Equal(ClassMatchId.GO_2, model.ClassId);
            }
        }

        [Fact]
        public void AfterThreeRetriesTheSendFailsAsAWebException()
        {
            using (var run = new GameServerRun("AppAPI"))
            {
                File.Delete(Path.Combine(run.Replies, "api", "member", "getclassinfo.json"));

                APIError failure = null;
                var api = new GetClassInfoAPI(GameServerRun.Session("s-1"));
                api.RegisterCallback((sender, received) => { }, (sender, error) => failure = error);
                api.Send();

                Assert.True(run.RunUntil(() => failure != null));
                Assert.Equal(APIStatus.WEB_EXCEPTION, failure.Status);
                // Four requests: the first send plus three retries (1 + 3 = 4). After those the
                // failure callback gets WEB_EXCEPTION.
                Assert.Equal(4, run.Server.Requests.Count);
            }
        }
    }
}
