using System;
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Presentations.Pieces;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.BattleScreens
{
    // A quest battle played by taps with cards whose skills deal damage (DMG_S1_1, 25), heal (HL_S1_1, 5)
    // and drain (DR_S1_1, 5) (Data/BattleScreens/skills.json): the cards have no attack of their own, so
    // the player's turns move the HP by their skills alone.
    public class SkillBattleTests
    {
        static readonly string[] Skills = { "DMG_S1_1", "HL_S1_1", "DR_S1_1" };

        [Fact]
        public void SkillCardsPlayedByTapsReachTheEngineAndTheScreen()
        {
            var cards = new[] { "c_h1" }.Concat(Enumerable.Range(1, 16).SelectMany(i => new[] { "c_p" + i, "c_e" + i })).ToArray();
            using (var run = new BattleSceneRun("Quest", cards))
            {
                // Each skill's name art, and its particle, which the particle mapper (the Quest replies'
                // Android/battleparticle/skillparticlemapper) names after the skill's group.
                run.Run.ServeAssets(Skills.SelectMany(id => new[] { "swf/skillname/" + id.ToLower(), "battleparticle/" + id.ToLower().Substring(0, id.Length - 2) }).ToArray());
                run.UseBoard("1");
                run.EnterQuestBattle("skills.json");
                var game = run.Battle.GameMaster;
                var player = game.PlayersDeck;
                var cpu = game.OpponentsDeck;

                var left = Skills.ToList();
                PlayersTurnState turn = null;
                while (left.Count > 0)
                {
                    turn = run.PlayersTurn(turn);
                    // A backstage piece whose skill is still to be seen: the damage first, the heal and the
                    // drain once the CPU's attacks have left the player room for them; else the first piece.
                    var hand = Enumerable.Range(0, 4).Select(i => GameObject.Find("Plane" + i).GetComponent<PieceOnBackstageInteraction>())
                        .Where(p => player.BackStage.GetCardByUqId(p.UqId) != null).ToList();
                    var wanted = hand.FirstOrDefault(p => {
                        var id = player.BackStage.GetCardByUqId(p.UqId).Skill_Primary.Id;
                        return left.Contains(id) && (id == Skills[0] || player.CurrentHP <= player.TotalHP - 5);
                    });
                    var piece = wanted ?? hand.First();
                    var card = piece.UqId;
                    var skill = player.BackStage.GetCardByUqId(card).Skill_Primary;
                    int playerHP = player.CurrentHP, cpuHP = cpu.CurrentHP;

                    // The piece's tap, then a tap on a cell that the player may take, where the battle's
                    // camera shows it (the turn's input handler casts the touch's ray), and its release.
                    BattleSceneRun.Select(piece.gameObject);
                    var cell = game.PlayerPuttableCells.First();
                    BattleSceneRun.Touch(cell);

                    // The engine: the card on the cell and the HP that its skill moved, read as the card lands
                    // (before the CPU's turn). The screen: the skill's cut-in with its name art, and its
                    // particle (the warmed-up one of this card) shown on the cell.
                    var view = GameBoardView.Instance[cell.Col, cell.Row].transform;
                    var particle = skill.Id.Substring(0, skill.Id.Length - 2) + ":" + card;
                    int? playerAfter = null, cpuAfter = null;
                    bool cutIn = false, shown = false;
                    Assert.True(run.RunUntil(() => {
                        if (playerAfter == null && game.Board[cell.Col, cell.Row].Card != null && game.Board[cell.Col, cell.Row].Card.UqId == card) {
                            playerAfter = player.CurrentHP;
                            cpuAfter = cpu.CurrentHP;
                        }
                        cutIn |= run.Shown().OfType<SkillCutin>().Any(c => c.SkillId == skill.Id && BattleSceneRun.Tree(c).Any(o => o.name == "skillname_asset"));
                        shown |= Enumerable.Range(0, view.childCount).Select(view.GetChild).Any(c => c.name == particle && c.gameObject.activeSelf);
                        return playerAfter != null && cutIn && shown;
                    }), skill.Id + " on " + card + ": placed " + (playerAfter != null) + ", cut-in " + cutIn + ", particle " + shown + "\n" + run.Describe());
                    Assert.Equal(cpuHP - (skill.Type == SkillType.DAMAGE ? 25 : skill.Type == SkillType.DRAIN ? 5 : 0), cpuAfter);
                    Assert.Equal(Math.Min(player.TotalHP, playerHP + (skill.Type == SkillType.DAMAGE ? 0 : 5)), playerAfter);
                    if (wanted != null) left.Remove(skill.Id);
                }
                run.GiveUp();
                Assert.True(run.RunUntil(() => MainScene.Instance != null), run.Describe());
                // No skill name, particle mapper or step timing failed, the HP bars followed the attacks and
                // skills with no correction to the model's HP, and a flipped piece's card detail was let go by
                // its card's id (CharaDetail.RemoveCache threw on none).
                Assert.DoesNotContain(run.Log, l => l.Contains("スキル名生成に失敗") || l.Contains("マッパーの初期化に失敗") || l.Contains("the data for state")
                    || l.Contains("HP (model:") || l.Contains("ArgumentNullException"));
            }
        }
    }
}
