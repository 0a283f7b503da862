using System;
using System.Linq;
using BraleZo.ReversiD.Battles;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.PvP;
using BraleZo.ReversiD.Services;
using SimpleJSON;
using Xunit;

namespace ReversiD.Tests.BattleScreens.PvP
{
    public class PvPBattleTests
    {
        // A PvP battle as the game enters one: the ready flow (Main/PvP's PvPReady, worked as its screens
        // work it) invites the rival on the match server stand-in, takes both decks from the game server
        // stand-in and enters the battle scene through BattleNavigationHelper; the battle's PvP state sends
        // the shuffled decks and the battle's start to the rival, whose device answers as the opponent's
        // game does, and plays to its result.
        [Fact]
        public void PvPBattleFromTheReadyFlowToItsResult()
        {
            var ids = Enumerable.Range(1, 16).SelectMany(i => new[] { "c_p" + i, "c_r" + i }).ToArray();
            using (var run = new PvPBattleRun(ids))
            {
                var rival = new RivalDevice(run.Match.Url);
                Func<bool> rivalListens = () => { rival.Listen(); return false; };
                run.Until(() => rival.Play.AuthSucceed, "rival's auth");

                var ready = new PvPReady();
                // The deck screen hands the chosen deck; the navigation controller enters the battle.
                ready.ConfirmDeckEvent += (sender, e) => ready.SetOwnDeck(new CardDeckModel(DeckType.NORMAL, 1, null));
                ready.ReadyCompleteEvent += (sender, args) => BattleNavigationHelper.MoveToPvPBattle(
                    args.Play, args.ReadyType, args.OwnDeck, args.OpponentDeck, args.Opponent, args.IsHost,
                    args.BoardId, args.MatchingTimeSeconds, new PvPReadyInfoModel());
                var opponent = new ImmutablePvPBattleOpponentModel(JSON.Parse(
                    "{\"user_id\":\"2\",\"user_name\":\"Rival\",\"realtime\":true,\"play_server\":\"" + run.Match.Url + "\"}"));
                Assert.True(ready.Invite(opponent, PvPReadyType.FL, "1"), run.Describe());

                run.Until(() => { rival.Listen(); return run.Match.Messages.Any(m => m.Action == "create"); }, "room");
                rival.Play.EnterRoom("1");
                run.Until(() => { rival.Listen(); return rival.Play.EnteredRoomAsGuest; }, "rival in the room");
                rival.Play.Game(CommandType.ACCEPT_INVITE, JSON.Parse("{accept: true}") as JSONClass);
                run.Until(() => { rival.Listen(); return rival.Heard.ContainsKey(CommandType.DECK_NO); }, "host's deck no");
                rival.Play.Game(CommandType.DECK_NO, JSON.Parse("{deck_no: 2}") as JSONClass);

                run.Until(() => { rival.Listen(); return rival.Heard.ContainsKey(CommandType.STARTING); }, "battle start", 120);
                run.Until(() => { rival.Listen(); return false; }, "explore", 60);
            }
        }
    }
}
