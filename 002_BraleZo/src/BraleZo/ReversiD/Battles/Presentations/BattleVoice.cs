/*
 * Plays a boss voice line once when the opponent's HP ratio first reaches 50% or less and once at
 * 25% or less, tracked by static flags that Initialize clears for each battle.
 */
namespace BraleZo.ReversiD.Battles.Presentations {
    using System.Collections;
    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.Battles.Models;
    using BraleZo.ReversiD.Models;
    using BraleZo.ReversiD.Utils;
    using UnityEngine.Assertions;

    public static class BattleVoice {
        static bool saidUnder25 = false;
        static bool saidUnder50 = false;

        public static void Initialize() {
            saidUnder25 = false;
            saidUnder50 = false;
        }

        public static IEnumerator SayBossVoice(ICard boss, IDeck opponentDeck) {
            var lifeRatio = (float) opponentDeck.CurrentHP / (float) opponentDeck.TotalHP;

            if (lifeRatio <= 0.25f && !saidUnder25) {
                // Setting both flags means a jump from 60% straight to 20% plays only the 25%
                // line, not the 50% one afterwards.
                saidUnder25 = saidUnder50 = true;

                return Routine2.Func(() => {
                    AudioUtils.PlayBattleVoice(boss.CharacterVoice, "under25AsEnemy");
                });
            } else if (lifeRatio <= 0.50f && !saidUnder50) {
                saidUnder50 = true;

                return Routine2.Func(() => {
                    AudioUtils.PlayBattleVoice(boss.CharacterVoice, "under50AsEnemy");
                });
            }

            return Routine2.Empty();
        }
    }
}
