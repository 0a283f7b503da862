using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Chat.NPC;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using ReversiD.Tests.Server;
using Xunit;

namespace ReversiD.Tests.Battle
{
    // The battle engine's jobs: a battle played out by BattleSimulator with the game's AI, a move
    // placed through GameMaster, and a pass.
    public class BattleJobTests
    {
        [Fact]
        public void SimulatorPlaysTheAiBattleToItsResult()
        {
            // Player: 16 cards of ATK 20 / HP 100; the CPU: 16 cards of ATK 1 / HP 90. The AI picks
            // cells at random, but no placement lets the CPU catch up.
            var gameMaster = BattleSetup.Start("strong", "1");
            var simulator = new BattleSimulator(gameMaster);
            simulator.Simulate();

            // The AI thinks on a worker thread that the frames poll.
            Assert.True(GameServerRun.RunFramesUntil(() => simulator.Status != SimulatorState.WORKING));
            Assert.Equal(SimulatorState.FINISH, simulator.Status);
            Assert.Equal(BattleResult.WIN, simulator.Result);
            var player = gameMaster.PlayersDeck;
            var cpu = gameMaster.OpponentsDeck;
            Assert.InRange(cpu.CurrentHP, 1, player.CurrentHP - 1);
            Assert.Equal(BattleEndReason.HP_DIFF, gameMaster.Battle.Reason);
            Assert.Equal(player.CurrentHP, gameMaster.Battle.BattleEndHP_Player);
            Assert.Equal(cpu.CurrentHP, gameMaster.Battle.BattleEndHP_Opponent);
            // It ended where the rules end it: neither side can move, or the side that can has no card.
            var board = gameMaster.Board;
            Assert.True((!board.HasPuttableCell(player.Region) || player.IsEmpty) && (!board.HasPuttableCell(cpu.Region) || cpu.IsEmpty));
        }

        [Fact]
        public void PlayersMoveFlipsTheClosedLineAndDealsTheSkillDamageAndAnIllegalOneIsRefused()
        {
            var gameMaster = BattleSetup.Start("even", "1");
            var black = gameMaster.PlayersRegion;
            gameMaster.Draw(black, BattleContext.PVP_AUTO_BATTLE);
            var card = gameMaster.PlayersDeck.BackStage.GetCardByUqId("p1");

            // (0,0) closes no line: refused, and nothing moves.
            Assert.Throws<GameBoardUnavailableCellException>(() => gameMaster.PutPiece(black, card, 0, 0, BattleContext.PVP_AUTO_BATTLE));
            Assert.Equal(4, gameMaster.Board.FilledCells.Count());
            Assert.Equal(1, gameMaster.TurnCount);
            Assert.Equal(800, gameMaster.OpponentsDeck.CurrentHP);

            // (2,1) closes the white (2,2) against the black (2,3). Card p1 has ATK 10 and the skill
            // DMG_S1 ("DefaultCalcMethod", 25): one flip deals 10, the skill 25 more.
            gameMaster.PutPiece(black, card, 2, 1, BattleContext.PVP_AUTO_BATTLE);
            Assert.Equal(black, gameMaster.Board[2, 1].Region);
            Assert.Equal(black, gameMaster.Board[2, 2].Region);
            Assert.Equal(Region.WHITE, gameMaster.Board[3, 3].Region);
            Assert.Equal("p1", gameMaster.Board[2, 1].Card.UqId);
            Assert.Equal(765, gameMaster.OpponentsDeck.CurrentHP);
            Assert.Equal(800, gameMaster.PlayersDeck.CurrentHP);
            Assert.Equal(2, gameMaster.TurnCount);
            Assert.Null(gameMaster.PlayersDeck.BackStage.GetCardByUqId("p1"));
        }

        [Fact]
        public void SideWithNoLegalCellPasses()
        {
            // Board "pass": white (0,0), black (1,0). Black, to move first, closes no line; white can
            // take (2,0) and then owns every piece.
            var gameMaster = BattleSetup.Start("even", "pass");
            Assert.False(gameMaster.HasPlayerPuttableCell);
            var simulator = new BattleSimulator(gameMaster);
            simulator.Simulate();

            Assert.True(GameServerRun.RunFramesUntil(() => simulator.Status != SimulatorState.WORKING));
            Assert.Equal(BattleResult.LOSE, simulator.Result);
            Assert.Equal(BattleEndReason.COMPLETE_OCCUPATION, gameMaster.Battle.Reason);
            Assert.Equal(3, gameMaster.TurnCount);
            Assert.Equal(new[] { Region.WHITE, Region.WHITE, Region.WHITE }, new[] { 0, 1, 2 }.Select(c => gameMaster.Board[c, 0].Region));
            Assert.Equal(3, gameMaster.Board.FilledCells.Count());
            // The pass cost black nothing; white's one flip cost it 10.
            Assert.Equal(790, gameMaster.PlayersDeck.CurrentHP);
            Assert.Equal(800, gameMaster.OpponentsDeck.CurrentHP);
        }

        [Fact]
        public void OpponentCardsOfAWaveGetTheirOwnAtlasCellsAfterAWaveWithFewerCards()
        {
            // A quest's opponent cards, of other ids each wave: three, then one, then three again.
            var atlas = new PieceAtlasDifference();
            atlas.InitializeAtlasMap(PlayerType.OPPONENT, Cards("a", 3));
            atlas.UpdateEnemyPieceAtlasList(Cards("b", 1));
            var third = Cards("c", 3);
            atlas.UpdateEnemyPieceAtlasList(third);

            var cells = third.Select(card => atlas.GetAtlasAddressByCardUqId(card.UqId)).ToList();
            Assert.DoesNotContain(cells, cell => cell.AtlasName == AtlasName.UNKNOWN);
            Assert.Equal(3, cells.Distinct().Count());
        }

        [Fact]
        public void NpcReactionRatesTakeTheTableEntryOfEachActionInOrder()
        {
            // The built-in tables (no npc_chat in the static data): ID1 takes the first entry, ID11 the
            // eleventh, the last of the NORMAL table.
            var talkative = ReactionRate.GetReactionRate(SpeechCenterType.TALKATIVE);
            var normal = ReactionRate.GetReactionRate(SpeechCenterType.NORMAL);
            Assert.Equal(1.00f, talkative.Single(r => r.NPCActionID == NPCActionID.ID1).Rate);
            Assert.Equal(0.02f, normal.Single(r => r.NPCActionID == NPCActionID.ID11).Rate);
        }

        static System.Collections.Generic.List<ICard> Cards(string id, int count)
        {
            return Enumerable.Range(1, count).Select(i => (ICard)new ImmutableCardModel(id + i, id + i, Tribe.DEMON, null, null)).ToList();
        }
    }
}
