using System;
using System.IO;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Libraries
{
    // A step of the login: UuidAPI writes the Sakasho player id and token into its request (SimpleJSON's writer)
    // and reads the server's session reply (SimpleJSON's parser) into an ImmutableSessionModel. In the
    // game's offline mode (AppMode.WITHOUT_ACCOUNT) AppAPI reads the reply from StreamingAssets.
    public class UuidApiJsonTests
    {
        [Fact]
        public void UuidApiWritesTheSakashoIdsAndReadsTheSessionReply()
        {
            FrameLoop.Reset();
            var savedAssets = Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH");
            var savedMode = ApplicationSettings.AppMode;
            try
            {
                Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH",
                    Path.Combine(AppContext.BaseDirectory, "Data", "Libraries", "StreamingAssets"));
                ApplicationSettings.AppMode = AppMode.WITHOUT_ACCOUNT;
                ApplicationSettings.UpdateAPIModeInstance();

                ImmutableSessionModel session = null;
                APIError error = null;
                var api = new UuidAPI();
                api.RegisterCallback((sender, model) => session = model, (sender, apiError) => error = apiError);
                api.Send("4711", "token \"quoted\" \\ end", null);

                // The reply is read and decoded off the frames.
                Assert.True(ReversiD.Tests.Server.GameServerRun.RunFramesUntil(() => session != null || error != null));
                Assert.Null(error);
                Assert.Equal("a1b2c3d4-uuid", session.UUID);
                Assert.Equal("s-77\"x", session.Session);
                Assert.Equal(1700003600L, session.SessionExpire);
                Assert.Equal(1234567890123UL, session.UserId);
                Assert.True(session.IsNewMember);
                Assert.Equal("合言葉-42", session.SakashoPassphrase);
                Assert.Equal(3, session.RemainTimes);
                Assert.Equal(1500.0, session.ResetTime);
                Assert.Equal(1700000000.0, AppAPI.LastServerTime);

                // What the game wrote, read back with another parser.
                var text = api.ToString();
                int start = text.IndexOf("IN.\n", StringComparison.Ordinal) + 4;
                var request = JObject.Parse(text.Substring(start, text.IndexOf("\n\nOUT.", StringComparison.Ordinal) - start));
                Assert.Equal("4711", (string)request["data"]["user_id"]);
                Assert.Equal("token \"quoted\" \\ end", (string)request["data"]["sakasho_player_token"]);
                Assert.Null(request["data"]["push_token"]);
                Assert.Equal("2.3.1", (string)request["version"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", savedAssets);
                ApplicationSettings.AppMode = savedMode;
                ApplicationSettings.UpdateAPIModeInstance();
            }
        }
    }
}
