using System.Security.Cryptography;
using System.Text;
using BraleZo.ReversiD.Models;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Server
{
    // A new player gets a UUID and a session from the server (UuidAPI); the UUID and salt are kept on the
    // device, and the next login (SessionAPI) sends the UUID with its checksum for a new session.
    public class SessionTests
    {
        [Fact]
        public void ANewPlayersUuidIsKeptAndTheNextLoginSendsItWithItsChecksum()
        {
            using (var run = new GameServerRun("Session"))
            {
                ImmutableSessionModel first = null;
                var uuidApi = new UuidAPI();
                uuidApi.RegisterCallback((sender, session) => first = session, (sender, error) => { });
                uuidApi.Send("1", "linkage-1", null);

                Assert.True(run.RunUntil(() => first != null));
                Assert.Equal("s-first", first.Session);
                Assert.Equal(1UL, first.UserId);
                Assert.True(first.IsNewMember);
                Assert.Equal("linkage-1", (string)run.SentData(0)["sakasho_player_token"]);

                // The device keeps the UUID and salt for the next start.
                var stored = new ImmutableSessionModel();
                Assert.True(stored.HaveValidUUID);
                Assert.Equal("u-7f3a", PlayerPrefs.GetString(ImmutableSessionModel.UUID_KEY));

                ImmutableSessionModel second = null;
                var sessionApi = new SessionAPI();
                sessionApi.RegisterCallback((sender, session) => second = session, (sender, error) => { });
                sessionApi.Send(stored.UUID, stored.Salt, null);

                Assert.True(run.RunUntil(() => second != null));
                Assert.Equal("s-second", second.Session);
                Assert.False(second.IsNewMember);
                var sent = run.SentData(1);
                Assert.Equal("u-7f3a", (string)sent["uuid"]);
                var hash = MD5.HashData(Encoding.UTF8.GetBytes("u-7f3apepper"));
                Assert.Equal(System.Convert.ToHexString(hash).ToLowerInvariant(), (string)sent["cs"]);
            }
        }

        // A login whose reply leaves out the salt keeps the device's salt: the next login's checksum is made
        // with it.
        [Fact]
        public void ALoginReplyWithoutSaltKeepsTheDevicesSaltForTheNextLogin()
        {
            using (var run = new GameServerRun("Session"))
            {
                var reply = System.IO.Path.Combine(run.Replies, "api", "auth", "session.json");
                System.IO.File.WriteAllText(reply, System.IO.File.ReadAllText(reply).Replace("\"salt\":\"pepper\",", ""));
                ImmutableSessionModel first = null;
                var uuidApi = new UuidAPI();
                uuidApi.RegisterCallback((sender, session) => first = session, (sender, error) => { });
                uuidApi.Send("1", "linkage-1", null);
                Assert.True(run.RunUntil(() => first != null));

                for (int login = 1; login <= 2; login++)
                {
                    ImmutableSessionModel next = null;
                    var stored = new ImmutableSessionModel();
                    var sessionApi = new SessionAPI();
                    sessionApi.RegisterCallback((sender, session) => next = session, (sender, error) => { });
                    sessionApi.Send(stored.UUID, stored.Salt, null);
                    Assert.True(run.RunUntil(() => next != null));
                }
                var hash = MD5.HashData(Encoding.UTF8.GetBytes("u-7f3apepper"));
                Assert.Equal(System.Convert.ToHexString(hash).ToLowerInvariant(), (string)run.SentData(2)["cs"]);
            }
        }
    }
}
