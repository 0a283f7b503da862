using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Views;
using Xunit;

namespace ReversiD.Tests.BattleScreens
{
    // A quest battle against the CPU on the stand-ins, entered from the Main scene as the quest screen
    // enters it. Its board (Data/BattleScreens/Quest, board "cpu") leaves few places: the CPU takes one,
    // then neither side can place and the battle ends on the HP.
    public class QuestBattleTests
    {
        static string[] Cards()
        {
            var ids = new List<string> { "c_h1" };
            for (int i = 1; i <= 16; i++) {
                ids.Add("c_p" + i);
                ids.Add("c_e" + i);
            }
            return ids.ToArray();
        }

        [Fact]
        public void QuestBattleIsPlayedToTheClearScreenAndRegistered()
        {
            using (var run = new BattleSceneRun("Quest", Cards()))
            {
                run.EnterQuestBattle();
                BattleClearView clear = null;
                Assert.True(run.RunUntil(() => (clear = run.Shown().OfType<BattleClearView>().FirstOrDefault(v => v.visible)) != null, 120), run.Describe());

                // The CPU's one place cost the player one card's attack (8); neither side placed again,
                // and the player, with more HP left, clears the stage.
                var game = run.Battle.GameMaster;
                Assert.Equal(BattleResult.CLEAR, game.Battle.Result);
                Assert.Equal(850 - 8, game.PlayersDeck.CurrentHP);
                Assert.Equal(800, game.OpponentsDeck.CurrentHP);
                Assert.Equal(842, PlayerUI.Instance.Hpbar.Current);

                var progress = run.Sent("/api/battle/progress");
                Assert.Equal("b-1", (string)progress["battle_no"]);
                Assert.Equal("clear", (string)progress["result"]);
                Assert.Equal("842", (string)progress["hp_remain"]);
                Assert.Equal("800", (string)progress["enemy_hp_remain"]);
                var regist = run.Sent("/api/battle/regist");
                Assert.Equal("clear", (string)regist["result"]);

                // The clear screen: the stage's name, and the gold that the result reply gave.
                var texts = BattleSceneRun.Texts(clear);
                Assert.Contains("Area 1 -Stage 1-", texts);
                Assert.True(run.RunUntil(() => BattleSceneRun.Tree(clear).OfType<BitmapFontDisplay>().Any(n => n.Num == 120)), run.Describe());
            }
        }
    }
}
