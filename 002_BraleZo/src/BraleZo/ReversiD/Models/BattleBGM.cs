/*
 * Chooses the BGM id for a battle, plays it, and plays the win or lose sound when the battle ends.
 * PlayBattleBGM first loads any extra sound banks the battle environment asks for. It then picks a
 * track: in PvP, the environment's BattleBgm or a default for the PvP type; otherwise, a
 * per-battle override from the environment or the area-based choice from Get. Get sends the last
 * battle of a multi-battle run to GetForFinalBattle and every other battle to GetForBattle.
 * PlayEndingSound stops the BGM, waits for the stop to finish, and only then starts the result
 * sound.
 */
using System;
using System.Collections;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Models
{
    public static class BattleBGM
    {
        private const string FOR_PVP = "mus010";
        private const string FOR_HOWTO = "mus002";

        /// <summary>
        /// BGMを取得
        /// </summary>
        /// <param name="pvpType">PvPタイプ</param>
        public static string GetForPvP(PvPReadyType pvpType)
        {
            // Any PvPReadyType not listed here falls through to the FOR_PVP default.
            switch(pvpType)
            {
                case PvPReadyType.CM:  return "mus015";
                case PvPReadyType.CS:  return "mus015";
                case PvPReadyType.CP:  return "mus018";
                case PvPReadyType.FD:  return "mus020";
                case PvPReadyType.QU:  return "mus020";
                case PvPReadyType.FN:  return "mus020";
                case PvPReadyType.FL:  return "mus020";
            }
            return FOR_PVP;
        }

        /// <summary>
        /// チュートリアルのBGM
        /// </summary>
        public static string GetForHowToBattle()
        {
            return FOR_HOWTO;
        }

        /// <summary>
		/// バトルBGM
		/// </summary>
		/// <param name="battleId">バトルID</param>
		/// <param name="battleEnv">環境構築用パラメータ</param>
        public static string Get(int battleId, BattleInitialInfo battleEnv)
        {
            return IsFinalBattle(battleId, battleEnv.BattleTotal) ?
                   GetForFinalBattle(battleId, battleEnv) :
                   GetForBattle(battleId, battleEnv);
        }

        /// <summary>
		/// 最終戦かどうかを判定
		/// </summary>
		/// <param name="battleId">バトルID</param>
		/// <param name="battleTotal">最大バトル数</param>
        private static bool IsFinalBattle(int battleId, int battleTotal)
        {
            // A single-battle run never counts as final: with battleTotal 1, battleId 1 fails the
            // 1 < battleId test and gets normal-battle music. With a total of 3, only battle 3 is
            // final.
            return battleId == battleTotal && 1 < battleId;
        }

        /// <summary>
		/// 最終戦BGM
		/// </summary>
		/// <param name="battleId">バトルID</param>
		/// <param name="battleEnv">環境構築用パラメータ</param>
        public static string GetForFinalBattle(int battleId, BattleInitialInfo battleEnv)
        {
            if (battleEnv.AreaEnv == Env.HEAVEN ||
                battleEnv.AreaEnv == Env.HELL)
            {
                return battleEnv.AreaEnv == Env.HEAVEN ? "mus004" : "mus007";
            }
            // In event areas an extreme battle takes priority over the name check. Otherwise this
            // battle's stage asset id decides between the two tracks, by whether it contains
            // "hvn".
            if (battleEnv.AreaEnv == Env.EVENT) {
                if (battleEnv.IsExtremeBattle) {
                    return "mus021";
                } else if(battleEnv.AreaName.Contains("決戦") && battleEnv.StageName.Contains("上級")) {
                    return "mus008";
                } else {
                    return battleEnv.GetEnv(battleId).StageAssetId.Contains("hvn") ? "mus004" : "mus007";
                }
            }
            // Areas other than heaven, hell and event get null, which PlayBattleBGM passes
            // unchanged to AudioUtils.PlayBGM.
            return null;
        }

        /// <summary>
		/// 通常戦BGM
		/// </summary>
		/// <param name="battleId">バトルID</param>
		/// <param name="battleEnv">環境構築用パラメータ</param>
        public static string GetForBattle(int battleId, BattleInitialInfo battleEnv)
        {
            if (battleEnv.AreaEnv == Env.HEAVEN ||
                battleEnv.AreaEnv == Env.HELL)
            {
                var isHeaven = battleEnv.AreaEnv == Env.HEAVEN;
                // Tracks alternate by battle number. In heaven, battles 1 and 3 get mus002 and
                // battle 2 gets mus003; hell alternates mus005 and mus006 the same way.
                var isOdd    = battleId % 2 == 1;

                return isOdd  ?
                       (isHeaven ? "mus002" : "mus005")
                       :
                       (isHeaven ? "mus003" : "mus006");
            }
            if (battleEnv.AreaEnv == Env.EVENT) {
                return battleEnv.IsExtremeBattle ? "mus016" : "mus010";
            }
            return null;
        }

        /// <summary>バトルBGM再生 </summary>
        public static IEnumerator PlayBattleBGM(GameMaster gameMaster)
        {
            return Routine2.Serial(

                Routine2.Lazy(() => LoadSpecificBanks(gameMaster)),

                Routine2.Func(() =>
                {
                    var sound = string.Empty;
                    // PvP uses the environment's BattleBgm when set; a null or empty value falls
                    // back to GetForPvP for the current PvP type detail.
                    if (ApplicationSettings.IsGameModePvP)
                    {
                        sound = string.IsNullOrEmpty(gameMaster.BattleEnv.BattleBgm) ?
                                GetForPvP(PvP.Instance.PvPTypeDetail) :
                                gameMaster.BattleEnv.BattleBgm;
                    }
                    else
                    {
                        // First-play mode returns before PlayBGM, so no battle music is started at
                        // all.
                        if (ApplicationSettings.IsGameModeFirstPlay) return;
                        // The tutorial track applies only to battle 1 of how-to mode; later
                        // tutorial battles use the normal lookup.
                        if (ApplicationSettings.IsGameModeHowToBattle && 
                            gameMaster.Battle.BattleID == 1)
                        {
                            sound = GetForHowToBattle();
                        }
                        else
                        {
                            // A per-battle BGM from the environment overrides the area-based
                            // choice from Get.
                            var specific = gameMaster.BattleEnv.GetBattleBGM(gameMaster.Battle.BattleID);
                            sound = string.IsNullOrEmpty(specific) ? 
                                    BattleBGM.Get(gameMaster.Battle.BattleID, gameMaster.BattleEnv) : specific;
                        }                        
                    }

                    AudioUtils.PlayBGM(sound);
                })
            );
        }

        /// <summary>特別な音素材集をロードする </summary>
        public static IEnumerator LoadSpecificBanks(GameMaster gameMaster)
        {
            // Without HasSpecificSound, an empty routine is returned and nothing is loaded.
            return gameMaster.BattleEnv.HasSpecificSound ?
                   BattleAudioBank.LoadSpecialBanks(gameMaster.BattleEnv.BGMNames)
                   :
                   Routine2.Empty();
        }

        /// <summary>
		/// いろいろ戦闘終了時の音を鳴らす
		/// </summary>
        public static IEnumerator PlayEndingSound(GameMaster gameMaster)
        {
            // Outside PvP the result is reduced to two cases: CLEAR becomes WIN and any other
            // value becomes LOSE. PvP keeps the battle's own result, so there only WIN plays the
            // win sound.
            var result = ApplicationSettings.IsGameModePvP ? 
                         gameMaster.Battle.Result :
                         gameMaster.Battle.Result == BattleResult.CLEAR ? BattleResult.WIN : BattleResult.LOSE;

            // Waiting until keepWaiting turns false means the ending sound starts only after the
            // battle BGM has stopped.
            var operation = AudioUtils.StopBGM();
            while(operation.keepWaiting) yield return null;

            if (result ==BattleResult.WIN)
            {
                var sound = !string.IsNullOrEmpty(gameMaster.BattleEnv.WinBgm) ? gameMaster.BattleEnv.WinBgm : "jingle002";
                AudioUtils.PlayBGM(sound);
            } 
            else 
            {
                // Without a custom lose track, jingle003 is played as an audio event rather than
                // as BGM.
                if (string.IsNullOrEmpty(gameMaster.BattleEnv.LoseBgm))
                {
                    AudioManager.PlayAudioEvent("jingle003", false);
                }
                else
                {
                    AudioUtils.PlayBGM(gameMaster.BattleEnv.LoseBgm);
                }
            }
        } 
    }
}
