using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Controllers.TribeTest;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views.TribeTest;
using pumpkin.display;
using pumpkin.events;
using ReversiD.Tests.Screens.Start;
using ReversiD.Tests.Screens.Tabs;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Screens.Menu
{
    // The tribe test, which the Main scene's RootViewController opens instead of the tabs for a player
    // whose first play stands at the tribe test (the server's firstplay_status, Data/Screens/TribeTest):
    // after the login the game goes straight to the Main scene, with no download.
    public class TribeTestTests
    {
        static IEnumerable<DisplayObject> Shown()
        {
            if (BraleZo.ReversiD.Main.MainScene.Instance == null)
            {
                return Enumerable.Empty<DisplayObject>();
            }
            return new[] { CameraHelper.Back2DStage, CameraHelper.Front2DStage, CameraHelper.Foreground2DStage }
                .Where(s => s != null).SelectMany(BattleScreens.BattleSceneRun.Tree);
        }

        // Past the intro the questions come; the skip button logs the question skipped at and leads to
        // the choice of a tribe.
        [Fact]
        public void ThePlayerAtTheTribeTestSkipsItsQuestionsToChooseATribe()
        {
            using (var start = new StartRun("Start"))
            {
                start.Run.Lay(Path.Combine(AppContext.BaseDirectory, "Data", "Screens", "TribeTest"));
                start.RunToTheMainScene(() => Shown().OfType<TestView>().Any() && !TabsRun.Locked);
                Assert.DoesNotContain("/Android/tips/tips", start.Run.Server.Requests.Select(r => r.Path));
                TabsRun.Press(Shown().Last(o => o.name == "skip_btn"));

                Assert.True(start.Run.RunUntil(() => Shown().OfType<SelectTribeView>().Any()), start.Describe());
                // The skip's log (log_id 6) with the question it was skipped at.
                SimpleJSON.JSONNode sent = null;
                Assert.True(start.Run.RunUntil(() => (sent = start.Run.Server.Requests.Where(r => r.Path == "/api/member/firstplaylog")
                    .Select(r => SimpleJSON.JSON.Parse(r.Data)["data"]).FirstOrDefault(d => d["log_id"].AsInt == 6)) != null), start.Describe());
                Assert.Equal(1, sent["question_no"].AsInt);
            }
        }

        // A player whose first play stands at the first battle (Data/Screens/HowToBattle) is taken from the login
        // into the how-to battle: its deck (Data/Screens/Decks), then the first play's stage list, which sets the
        // battle up. The list's request fails (the stand-in has no reply for it): the connection error comes up,
        // and its retry asks again; the list's reply then leads into the battle scene, set up on the list's first stage.
        [Fact]
        public void AFailedFirstPlayListShowsTheErrorAndItsRetryLeadsIntoTheHowToBattle()
        {
            using (var start = new StartRun("Start"))
            {
                start.Run.Lay(Path.Combine(AppContext.BaseDirectory, "Data", "Screens", "Decks"));
                start.Run.Lay(Path.Combine(AppContext.BaseDirectory, "Data", "Screens", "HowToBattle"));
                start.RunToTheMainScene(() => start.Run.Server.Requests.Any(r => r.Path == "/api/battle/firstplaylist"));

                Assert.True(start.Run.RunUntil(() => Shown().OfType<AlertButton>().Any() && !TabsRun.Locked), start.Describe());
                File.WriteAllText(Path.Combine(start.Run.Replies, "api", "battle", "firstplaylist.json"),
                    "{\"status\":\"0\",\"time\":1700000000000,\"app_version\":{\"required\":\"2.3.1\",\"latest\":\"2.3.1\"},"
                    + "\"data\":{\"area\":[{\"area_id\":\"T01\",\"area_name\":\"Welcome\",\"area_no\":1,"
                    + "\"stage\":[{\"stage_id\":\"TS01\",\"stage_name\":\"First Battle\",\"stage_no\":1,\"battle\":2}]}]}}");
                int asked = start.Run.Server.Requests.Count(r => r.Path == "/api/battle/firstplaylist");
                TabsRun.Press(Shown().OfType<AlertButton>().Single().Button.Asset);

                BraleZo.ReversiD.Battles.BattleMain battle = null;
                Assert.True(start.Run.RunUntil(() => (battle = UnityEngine.Object.FindObjectOfType<BraleZo.ReversiD.Battles.BattleMain>()) != null), start.Describe());
                Assert.Equal(asked + 1, start.Run.Server.Requests.Count(r => r.Path == "/api/battle/firstplaylist"));
                Assert.Equal("TS01", battle.PrevBattleEnv.StageID);
            }
        }
    }
}
