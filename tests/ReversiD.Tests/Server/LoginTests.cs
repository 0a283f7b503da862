using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Server
{
    // LoginHelper logs the device in as the game does at its start: a new device makes a Sakasho player
    // and gets a UUID (UuidAPI), a device with a UUID gets a session for it (SessionAPI); a debug login
    // (CreateSessionAPI) takes the user the server names and moves the Sakasho player to it.
    public class LoginTests
    {
        private static ImmutableSessionModel LogIn(GameServerRun run, System.Action<LoginHelper, System.Action, System.Action<APIError>> login)
        {
            bool done = false;
            APIError error = null;
            var helper = new LoginHelper();
            login(helper, () => done = true, e => { error = e; done = true; });
            Assert.True(run.RunUntil(() => done));
            Assert.Null(error);
            return UserManager.Instance.Session;
        }

        [Fact]
        public void ANewDeviceRegistersAndTheNextStartLogsInWithItsUuid()
        {
            using (var run = new GameServerRun("Session"))
            {
                UserManager.Instance.InitWithSession(new ImmutableSessionModel());

                var first = LogIn(run, (helper, done, fail) => helper.RetrieveSession(false, done, fail));
                Assert.Equal("s-first", first.Session);
                Assert.Equal("/api/auth/uuid", run.Server.Requests[0].Path);
                Assert.Equal("1", (string)run.SentData(0)["user_id"]);
                Assert.Equal("u-7f3a", PlayerPrefs.GetString(ImmutableSessionModel.UUID_KEY));

                var second = LogIn(run, (helper, done, fail) => helper.RetrieveSession(false, done, fail));
                Assert.Equal("s-second", second.Session);
                Assert.Equal(1UL, second.UserId);
                Assert.Equal("/api/auth/session", run.Server.Requests[1].Path);
                Assert.Equal("u-7f3a", (string)run.SentData(1)["uuid"]);
            }
        }

        [Fact]
        public void ADebugLoginTakesTheServersUserAndMovesTheSakashoPlayerToIt()
        {
            using (var run = new GameServerRun("Session"))
            {
                var session = LogIn(run, (helper, done, fail) => helper.RetrieveSessionWithUserId(42, done, fail));
                Assert.Equal("s-debug", session.Session);
                Assert.Equal(42UL, session.UserId);
                Assert.Equal("/api/debug/createsession", run.Server.Requests[0].Path);
                Assert.Equal("42", (string)run.SentData(0)["user_id"]);
            }
        }
    }
}
