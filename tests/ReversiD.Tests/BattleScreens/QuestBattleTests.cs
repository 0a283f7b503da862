using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Presentations.Pieces;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.BattleScreens
{
    // A quest battle against the CPU on the stand-ins, entered from the Main scene as the quest screen
    // enters it. Its board (Data/BattleScreens/Quest, board "cpu") leaves few places: the CPU takes one,
    // then neither side can place and the battle ends on the HP.
    public class QuestBattleTests
    {
        internal static string[] Cards()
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
                // Its sparkles are made from the basic particles that the battle's warm-up registered.
                Assert.DoesNotContain(run.Log, line => line.Contains("オリジナルパーティクルが存在しない"));

                // Its button back to the top leaves the battle for the Main scene.
                Assert.True(run.TapUntil(run.Art<MovieClip>("btn_top"), () => !(BattleState.CurrentState is BattleEndState) || MainScene.Instance != null), run.Describe());
                Assert.True(run.RunUntil(() => MainScene.Instance != null), run.Describe());
            }
        }

        [Fact]
        public void AClearOfAStageWithoutRetryIsRegisteredOnce()
        {
            // The stage's start reply allows no retry.
            using (var run = new BattleSceneRun(new[] { "Quest" }, Cards(), replies => {
                var start = System.IO.Path.Combine(replies, "api", "battle", "start.json");
                System.IO.File.WriteAllText(start, System.IO.File.ReadAllText(start).Replace("\"retry_enable\":true", "\"retry_enable\":false"));
            }))
            {
                run.EnterQuestBattle();
                Assert.True(run.RunUntil(() => run.Shown().OfType<BattleClearView>().Any(v => v.visible), 120), run.Describe());
                Assert.False(run.Battle.GameMaster.Battle.IsRetryEnable);

                // The clear is registered before its screen shows; the button back to the top leaves
                // without registering it again.
                Assert.True(run.TapUntil(run.Art<MovieClip>("btn_top"), () => !(BattleState.CurrentState is BattleEndState) || MainScene.Instance != null), run.Describe());
                Assert.True(run.RunUntil(() => MainScene.Instance != null), run.Describe());
                Assert.Single(run.Run.Server.Requests, r => r.Path == "/api/battle/regist");
            }
        }

        [Fact]
        public void GivingUpFromTheBattleMenuEndsTheQuestAsGivenUp()
        {
            using (var run = new BattleSceneRun("Quest", Cards()))
            {
                // The usual board, on which the player, who starts, has places.
                run.UseBoard("1");
                run.EnterQuestBattle();
                run.GiveUp();

                var game = run.Battle.GameMaster;
                Assert.True(run.RunUntil(() => run.Sent("/api/battle/progress") != null), run.Describe());
                var progress = run.Sent("/api/battle/progress");
                Assert.Equal("abort", (string)progress["result"]);
                Assert.Equal("850", (string)progress["hp_remain"]);
                Assert.Equal("800", (string)progress["enemy_hp_remain"]);
                Assert.Null(run.Sent("/api/battle/regist"));
                Assert.True(run.RunUntil(() => MainScene.Instance != null), run.Describe());
            }
        }

        [Fact]
        public void PlayersPlaceOnACellReachesTheEngineAndTheBoardView()
        {
            using (var run = new BattleSceneRun("Quest", Cards()))
            {
                run.UseBoard("1");
                run.EnterQuestBattle();
                run.PlayersTurn();
                var game = run.Battle.GameMaster;
                int shown = GameBoardView.Instance.AllCells.Count(c => c.HasPiece);

                // The first backstage piece, by its touch area's tap.
                var plane = GameObject.Find("Plane0");
                var card = plane.GetComponent<PieceOnBackstageInteraction>().UqId;
                BattleSceneRun.Select(plane);

                // A tap on a cell that the player may take, where the battle's camera shows it: the turn's input
                // handler (PlayersTurnInteraction) casts the touch's ray and submits the cell that it hits.
                var cell = game.PlayerPuttableCells.First();
                BattleSceneRun.Touch(cell);

                // The engine holds the card on the cell and the flipped piece; the board view shows the new piece.
                Assert.True(run.RunUntil(() => GameBoardView.Instance[cell.Col, cell.Row].HasPiece), run.Describe());
                var placed = game.Board[cell.Col, cell.Row];
                Assert.Equal(game.PlayersRegion, placed.Region);
                Assert.Equal(card, placed.Card.UqId);
                Assert.Equal(4, game.Board.FilledCells.Count(c => c.Region == game.PlayersRegion));
                Assert.Equal(shown + 1, GameBoardView.Instance.AllCells.Count(c => c.HasPiece));

                // The turn passes to the CPU, which places in its turn; then the player gives up.
                Assert.True(run.RunUntil(() => game.Board.FilledCells.Count() == shown + 2), run.Describe());
                run.GiveUp();
                Assert.True(run.RunUntil(() => MainScene.Instance != null), run.Describe());
            }
        }

        [Fact]
        public void AnotherCardSelectedKeepsTheCellsThatBlinkAsBefore()
        {
            using (var run = new BattleSceneRun("Quest", Cards()))
            {
                run.UseBoard("1");
                run.EnterQuestBattle();
                run.PlayersTurn();
                var cells = run.Battle.GameMaster.PlayerPuttableCells.Select(c => GameBoardView.Instance[c.Col, c.Row]).ToList();
                var select = typeof(GameBoardCellView).GetField("select", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                // Two backstage pieces tapped in turn: a cell that blinks as it did for the first card keeps its
                // blink (the same object), which is not made again.
                BattleSceneRun.Select(GameObject.Find("Plane0"));
                var first = cells.Select(c => (GameObject)select.GetValue(c)).ToList();
                BattleSceneRun.Select(GameObject.Find("Plane1"));
                var after = cells.Select(c => (GameObject)select.GetValue(c)).ToList();
                var same = Enumerable.Range(0, cells.Count).Where(i => after[i].name == first[i].name).ToList();
                Assert.NotEmpty(same);
                Assert.All(same, i => Assert.Same(first[i], after[i]));

                run.GiveUp();
                Assert.True(run.RunUntil(() => MainScene.Instance != null), run.Describe());
            }
        }

        [Fact]
        public void ACardWhoseSummonSkillNamesNoCardSummonsACopyOfItself()
        {
            // The leader p1 of Data/BattleScreens/summon.json has a summon skill with no "summon" card,
            // which the skill's text calls the card's own double.
            using (var run = new BattleSceneRun("Quest", Cards()))
            {
                run.UseBoard("1");
                run.EnterQuestBattle("summon.json");
                run.PlayersTurn();
                var game = run.Battle.GameMaster;

                // The leader, drawn first, placed by taps: its skill puts a copy of p1 on a piece of the player's.
                BattleSceneRun.Place(game);
                Assert.True(run.RunUntil(() => game.Board.FilledCells.Any(c => c.Card != null && c.Card.Id == "c_p1" && c.Card.UqId != "p1")), run.Describe());

                run.GiveUp();
                Assert.True(run.RunUntil(() => MainScene.Instance != null), run.Describe());
            }
        }

        [Fact]
        public void LongPressingABoardPieceWithACardShowsTheCardsDetail()
        {
            using (var run = new BattleSceneRun("Quest", Cards()))
            {
                run.UseBoard("1");
                run.EnterQuestBattle();
                var turn = run.PlayersTurn();
                var game = run.Battle.GameMaster;

                // The player's card placed by taps (its backstage piece, then a cell it may take, where the
                // battle's camera shows it, pressed and released); the CPU places in its turn.
                BattleSceneRun.Place(game);
                run.PlayersTurn(turn);

                // A long press on a board piece that holds a card shows that card's detail; the touch's
                // release closes it.
                var held = game.Board.FilledCells.First(c => c.Card != null);
                var piece = GameBoardView.Instance[held.Col, held.Row].Piece;
                piece.GetComponent<LongPressGesture>().SetState(Gesture.GestureState.Ended);
                Assert.True(run.RunUntil(() => run.Shown().OfType<CharaDetail>().Any(d => d.visible && BattleSceneRun.Texts(d).Contains(held.Card.Name_JP))), run.Describe());
                piece.GetComponent<MetaGesture>().SetState(Gesture.GestureState.Ended);
                Assert.True(run.RunUntil(() => !CharaDetail.IsShow), run.Describe());

                run.GiveUp();
                Assert.True(run.RunUntil(() => MainScene.Instance != null), run.Describe());
            }
        }
    }
}
