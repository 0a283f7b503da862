using System;
using System.IO;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using UnityEngine;

namespace ReversiD.Tests.Battle
{
    // A quest battle set up the way the game joins it: the boards and decks come in the server's JSON
    // (Data/Battle), the decks go through DeckRegistry, and GameMaster starts on wave 1. The "hvn"
    // stage gives the player the first move, and the player plays BLACK. The tests pass GameMaster the
    // context the auto-battle screen state (SimulationState) passes; NORMAL adds the battle scene's
    // presentation on top of the same model work.
    static class BattleSetup
    {
        public static GameMaster Start(string deckSet, string boardId)
        {
            FrameLoop.Reset();
            ApplicationSettings.GameMode = GameMode.QUEST;
            GameBoardModel.InitializeBoardsWithJSON(Read("boards.json"));
            var decks = JSON.Parse(Read("decks.json"))[deckSet];
            DeckRegistry.Instance.RegisterPlayersDecks(1, ImmutableDeckModel.InitializeWithJSON(decks["player"]), false, null);
            DeckRegistry.Instance.RegisterEnemyDecks(decks["enemy"]);
            var env = new BattleInitialInfo();
            env.Initialize((Helper)null);
            env.RegisterBoardInfo("hvn1", boardId);
            var gameMaster = new GameMaster(new BraleZo.ReversiD.Battles.Models.Battle(), env, null, null);
            gameMaster.Initialize(DeckRegistry.Instance.PlayersDecks[1], DeckRegistry.Instance.EnemysDecks[1]);
            return gameMaster;
        }

        static string Read(string name)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Battle", name));
        }
    }
}
