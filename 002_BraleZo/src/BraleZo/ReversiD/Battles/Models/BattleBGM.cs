/*
 * Chooses and plays the background track or jingle for a battle. PlayBattleBGM first loads any
 * area-specific sound banks, then picks a track. In PvP it takes the environment's own BGM or a
 * track chosen by the PvP type. Otherwise it uses a per-wave override, the tutorial track, or the
 * area's final or regular battle track. PlayEndingSound stops the current BGM, waits until that
 * finishes, and then plays the win or lose sound.
 */
using System.Collections;

using BraleZo.ReversiD;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Presentations;

namespace BraleZo.ReversiD.Battles.Models {

	public static class BattleBGM {

		/// <summary>
		/// A class match looks up the user's class in the static BGM map and, when the class has no
		/// entry, falls back to the same track as CS; unlisted PvP types get the default track.
		/// </summary>
		public static string GetForPvP(PvPReadyType pvpType) {
			switch (pvpType)
			{
			case PvPReadyType.CM:
				var class_id = UserManager.Instance.User.ClassMatch.ClassId;
				return StaticData.Instance.ClassMatchBgmMap.ContainsKey(class_id) ? StaticData.Instance.ClassMatchBgmMap[class_id] : "mus015";
			case PvPReadyType.CS:
				return "mus015";
			case PvPReadyType.CP:
				return "mus018";
			case PvPReadyType.FD:
			case PvPReadyType.FL:
			case PvPReadyType.FN:
			case PvPReadyType.QU:  
				return "mus020";
			default:
				return "mus010";
			}
		}

		public static string GetForHowToBattle() {
			return "mus002";
		}

	    public static string Get(int battleId, BattleInitialInfo battleEnv) {
	        return IsFinalBattle(battleId, battleEnv.Waves) ?
	            GetForFinalBattle(battleId, battleEnv) :
	            GetForBattle(battleId, battleEnv);
		}
	        
		/// <summary>
		/// A battle is final only on the last wave of a multi-wave battle: battleId 3 of 3 is
		/// final, but battleId 1 of 1 is not.
		/// </summary>
		private static bool IsFinalBattle(int battleId, int battleTotal) {
			return battleId == battleTotal && battleId > 1;
		}

	    public static string GetForFinalBattle(int battleId, BattleInitialInfo battleEnv) {
	        if (battleEnv.AreaEnv == Env.HEAVEN || battleEnv.AreaEnv == Env.HELL) { // 天界・魔界
	            return battleEnv.AreaEnv == Env.HEAVEN ? "mus004" : "mus007";
	        }
				
			if (battleEnv.AreaEnv == Env.EVENT) {
				var isExt = battleEnv.IsExtremeBattle;
				if (isExt) {
					return "mus021";
				}
				// イベント決戦
				var isFinal = battleEnv.AreaName.Contains("決戦") && battleEnv.StageName.Contains("上級");
				if (isFinal) {
					return "mus008";
				}
				// StageAssetIDは「Scene1-3hvn1」のような値になっている
				// おわった後の処理と、現在のバトル開始時のステージが違う場合があるため注意
				var isHeaven = battleEnv.GetEnv(battleId).StageAssetId.Contains("hvn");

				return isHeaven ? "mus004" : "mus007";
			}
				
			// Areas other than HEAVEN, HELL and EVENT get null here.
			return null;
		}
			
		public static string GetForBattle(int battleId, BattleInitialInfo battleEnv) {
			// ストーリーモード
			if (battleEnv.AreaEnv == Env.HEAVEN || battleEnv.AreaEnv == Env.HELL) {
				var isHeaven = battleEnv.AreaEnv == Env.HEAVEN;
				// Tracks alternate by wave: waves 1 and 3 use one pair and waves 2 and 4 the
				// other, with HEAVEN or HELL picking within the pair.
				var isOddNumber = battleId % 2 == 1;
				return (isOddNumber) ? (isHeaven ? "mus002" : "mus005") : (isHeaven ? "mus003" : "mus006");
			} else if (battleEnv.AreaEnv == Env.EVENT) {
				// イベント戦
				var isExt = battleEnv.IsExtremeBattle;
				if (isExt) {
					return "mus016";
				}
				return "mus010";
			}

			return null;
		}

		public static IEnumerator PlayBattleBGM(GameMaster gameMaster) {
			return Routine2.Serial(
				Routine2.Lazy(() => {
					return LoadSpecificBanks(gameMaster);
				}),
				Routine2.Func(() => {
					var bgm = string.Empty;
					if ( ApplicationSettings.IsGameModePvP ) {
						if (string.IsNullOrEmpty(gameMaster.BattleEnv.BattleBgm)) {
							bgm = GetForPvP (PvP.Instance.PvPTypeDetail);
						} else {
							bgm = gameMaster.BattleEnv.BattleBgm;
						}
					} else {
						if (ApplicationSettings.IsGameModeFirstPlay) {
							// In first-play mode nothing is played here.
							return;	// BGMをload中
						}
						if (ApplicationSettings.IsGameModeHowToBattle && gameMaster.Battle.BattleID == 1) {
							bgm = GetForHowToBattle();
						} else {
							// A per-wave BGM from the environment takes priority over the
							// area-based choice.
							var bossBgm = gameMaster.BattleEnv.GetSpecificBGM(gameMaster.Battle.BattleID);
							bgm = string.IsNullOrEmpty(bossBgm) ? Get(gameMaster.Battle.BattleID, gameMaster.BattleEnv) : bossBgm;
						}
					}
					AudioUtils.PlayBGM(bgm);
				})
			);
		}

		public static IEnumerator LoadSpecificBanks(GameMaster gameMaster) {
			// 国固有BGM設定
			return gameMaster.BattleEnv.HasSpecificSound ? 
				BattleAudioBank.LoadSpecialBanks(gameMaster.BattleEnv.BGMNames) : 
				Routine2.Empty();
		}


		public static IEnumerator PlayEndingSound(GameMaster gameMaster) {
			// Outside PvP only CLEAR counts as a win here, so a WIN on a non-final wave, or any
			// other result, plays the lose sound.
			var result = ApplicationSettings.IsGameModePvP ? 
				gameMaster.Battle.Result : 
					(gameMaster.Battle.Result == BattleResult.CLEAR ? BattleResult.WIN : BattleResult.LOSE);
			
			var operation = AudioUtils.StopBGM();
			// The ending sound starts only after the stop operation stops waiting, yielding one
			// frame per check.
			while(operation.keepWaiting) {
				yield return null;	
			}
			
			if (result == BattleResult.WIN) {
				var sound = (!string.IsNullOrEmpty(gameMaster.BattleEnv.WinBgm)) ? gameMaster.BattleEnv.WinBgm : "jingle002";

				AudioUtils.PlayBGM(sound);
			} else {
				if (string.IsNullOrEmpty(gameMaster.BattleEnv.LoseBgm)) {
					// The default lose sound goes through PlayAudioEvent rather than PlayBGM.
					AudioManager.PlayAudioEvent ("jingle003");
				} else {
					AudioUtils.PlayBGM (gameMaster.BattleEnv.LoseBgm);
				}
			}		
		}
	}
}
