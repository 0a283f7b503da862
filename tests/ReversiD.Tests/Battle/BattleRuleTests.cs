using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using Xunit;

namespace ReversiD.Tests.Battle
{
    // The rules the battle rests on: flips, a skill's effect, the turn order of the state machine and
    // the end of the battle.
    public class BattleRuleTests
    {
        [Fact]
        public void PieceFlipsEveryClosedLineInAllEightDirectionsAndEachExtraFlipRaisesTheDamage()
        {
            // Board "star": white on the eight cells around (2,2), black two cells out in each direction.
            var gameMaster = BattleSetup.Start("even", "star");
            var black = gameMaster.PlayersRegion;
            gameMaster.Draw(black, BattleContext.PVP_AUTO_BATTLE);
            gameMaster.PutPiece(black, gameMaster.PlayersDeck.BackStage.GetCardByUqId("p3"), 2, 2, BattleContext.PVP_AUTO_BATTLE);

            for (var col = 1; col <= 3; col++)
                for (var row = 1; row <= 3; row++)
                    Assert.Equal(black, gameMaster.Board[col, row].Region);
            Assert.Equal(17, gameMaster.Board.GetRegionCells(black).Count);
            // ATK 10 × 1.2 for each flip after the first: 10 × 1.2^7 = 35.8, rounded to 36.
            Assert.Equal(764, gameMaster.OpponentsDeck.CurrentHP);
        }

        [Fact]
        public void SkillWithMultipliedCalcMethodsDealsTheirProduct()
        {
            // DMG_S2: "DefaultCalcMethod*ByPiecesOnBoard", 5 × the black pieces after the move (4).
            var gameMaster = BattleSetup.Start("even", "1");
            gameMaster.Draw(gameMaster.PlayersRegion, BattleContext.PVP_AUTO_BATTLE);
            gameMaster.PutPiece(gameMaster.PlayersRegion, gameMaster.PlayersDeck.BackStage.GetCardByUqId("p2"), 2, 1, BattleContext.PVP_AUTO_BATTLE);

            Assert.Equal(800 - 10 - 5 * 4, gameMaster.OpponentsDeck.CurrentHP);
        }

        [Fact]
        public void StateMachineRunsTheTurnStepsInOrder()
        {
            var gameMaster = BattleSetup.Start("even", "1");
            var black = gameMaster.PlayersRegion;
            gameMaster.Draw(black, BattleContext.PVP_AUTO_BATTLE);
            Assert.Equal("START-2A-2K", BattleAnimationScheduler.Path);

            // A skill piece that flips one: its skill fires at 4C and deals its damage at 5F, the
            // flipped piece is checked at 5A/5B, and the turn closes at END.
            gameMaster.PutPiece(black, gameMaster.PlayersDeck.BackStage.GetCardByUqId("p1"), 2, 1, BattleContext.PVP_AUTO_BATTLE);
            Assert.Equal("3A-3D-4A-4B-4C-4G-4H-5A-5B-5F-7E-END", BattleAnimationScheduler.Path);

            // White's turn: a pass runs the draw steps and then 5B to END.
            Assert.Equal(gameMaster.OpponentsRegion, gameMaster.CurrentRegion);
            gameMaster.Pass(BattleContext.PVP_AUTO_BATTLE);
            Assert.Equal(3, gameMaster.TurnCount);
            Assert.Equal(black, gameMaster.CurrentRegion);
        }

        [Fact]
        public void ReserveRefillTakesTheSlotOfTheLastOfTwoDiscardsInARow()
        {
            var gameMaster = BattleSetup.Start("even", "1");
            gameMaster.Draw(gameMaster.PlayersRegion, BattleContext.PVP_AUTO_BATTLE);
            var deck = gameMaster.PlayersDeck;
            var reserve = deck.BackStage;
            var first = reserve.AllEntries[0];
            var third = reserve.AllEntries[2];

            // Slot 1 goes, then, with three left, slot 3 (the last in the list); the refill fills slot 3.
            reserve.Submit(reserve.AllEntries[1]);
            reserve.Submit(reserve.AllEntries[2]);
            var drawn = deck.RemoveThenDrawOne();

            Assert.Equal(new[] { first, third, drawn }, reserve.AllEntries);
            Assert.Equal(new[] { true, false, true, true }, reserve.Slots);
        }

        [Fact]
        public void BattleEndsOnEmptyHpOrWhenNeitherSideCanMove()
        {
            // Board "full": no empty cell, 19 black and 17 white.
            var gameMaster = BattleSetup.Start("even", "full");
            var battle = gameMaster.Battle;
            var player = gameMaster.PlayersDeck;
            var cpu = gameMaster.OpponentsDeck;

            // Equal HP: the pieces decide; the last wave of a quest is a CLEAR.
            Assert.True(gameMaster.UpdateBattleResult());
            Assert.Equal(BattleResult.CLEAR, battle.Result);
            Assert.Equal(BattleEndReason.PIECES_DIFF, battle.Reason);

            // Equal HP and pieces (board "tie", 18 and 18): the side with the first move wins.
            var tie = new GameBoardModel();
            tie.Initialize("tie");
            Assert.Equal(BattleEndReason.HAS_INITIATIVE, battle.CheckEndOfGame(tie, player, cpu, true).Reason);
            Assert.Equal(BattleResult.LOSE, battle.CheckEndOfGame(tie, player, cpu, false).Result);

            // Less HP loses before the pieces count.
            player.CurrentHP = 700;
            var byHp = battle.CheckEndOfGame(gameMaster.Board, player, cpu, true);
            Assert.Equal(BattleResult.LOSE, byHp.Result);
            Assert.Equal(BattleEndReason.HP_DIFF, byHp.Reason);

            // HP at zero ends it first, the player's side checked first.
            cpu.CurrentHP = 0;
            Assert.Equal(BattleResult.WIN, battle.CheckEndOfGame(gameMaster.Board, player, cpu, true).Result);
            player.CurrentHP = -5;
            Assert.True(gameMaster.UpdateBattleResult());
            Assert.Equal(BattleResult.LOSE, battle.Result);
            Assert.Equal(BattleEndReason.EMPTY_HP, battle.Reason);
            Assert.Equal(0, battle.BattleEndHP_Player);
        }
    }
}
