/*
 * Plays the boss card's voice line once when the opponent deck's HP falls to half and once when it
 * falls to a quarter, and keeps static flags that Initialize clears.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Presentations
{
    public static class BattleVoice
    {
        /// <summary>
        /// Each flag stays set until Initialize runs, so its threshold's voice plays at most once
        /// in between.
        /// </summary>
        private static bool saidUnder25 = false;
        private static bool saidUnder50 = false;

        public static void Initialize()
        {
            saidUnder25 = false;
            saidUnder50 = false;
        }

        /// <summary>
        /// ボスキャラ（敵の一番強いキャラ）のボイスが鳴るやつ。
        /// </summary>
        public static IEnumerator SayBossVoice(ICard boss, IDeck opponentDeck)
        {
            // For example, 20 of 100 HP gives 0.2 and takes the under-25 branch. With a TotalHP of
            // zero the ratio is NaN or infinity, so neither branch matches.
            var hpRatio = (float)opponentDeck.CurrentHP / (float)opponentDeck.TotalHP;

            if (hpRatio <= 0.25f && !saidUnder25)
            {
                saidUnder25 = true;
                saidUnder50 = true;
                // 25以下になったら50以下のボイスはもう鳴らさない
                return Routine2.Func(() =>
                {
                    AudioUtils.PlayBattleVoice(boss.CharacterVoice, "under25AsEnemy");
                });
            }
            else if (hpRatio <= 0.5f && !saidUnder50)
            {
                saidUnder50 = true;
                return Routine2.Func(() =>
                {
                    AudioUtils.PlayBattleVoice(boss.CharacterVoice, "under50AsEnemy");
                });
            }

            // Reached when no threshold is newly crossed.
            return Routine2.Empty();
        }
    }
}
