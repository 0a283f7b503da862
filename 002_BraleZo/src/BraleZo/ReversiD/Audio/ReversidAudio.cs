/*
 * Chooses battle BGM and battle sound-effect values and sends the BGM choices to
 * AudioManager.Instance.PlayBGM. One StartBGM overload covers non-PvP battles and takes its track
 * from SelectBattleBGM, which uses the battle position, the area environment and the
 * extreme-battle flag. The other overload picks a track by PvP ready type. The two SE helpers
 * build an SE_BATTLE member name from a clamped count and parse it.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using System;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Audio
{
	public static class ReversidAudio
	{
		//BGM

		public static void StartBGM(int battleId, BattleInitialInfo battleEnv)
		{
			// First-play and PvP modes get no BGM from this overload; PvP uses the other one.
			if (ApplicationSettings.IsGameModeFirstPlay)
			{
				return;
			}
			if (ApplicationSettings.IsGameModePvP)
			{
				return;
			}
			if (ApplicationSettings.IsGameModeHowToBattle && battleId == 1)
			{
				AudioManager.Instance.PlayBGM(BGM.BATTLE_HEAVEN_1, -1f, 2f, 0f);
			}
			else
			{
				// The third argument is 2 for battleId 1 or lower and -2 for later battles.
				AudioManager.Instance.PlayBGM(ReversidAudio.SelectBattleBGM(battleId, battleEnv), -1f, (float)((battleId <= 1) ? 2 : -2), 0f);
			}
		}

		public static void StartBGM(PvPReadyType pvpType)
		{
			if (!ApplicationSettings.IsGameModePvP)
			{
				return;
			}
			switch (pvpType)
			{
			case PvPReadyType.CM:
			case PvPReadyType.CS:
				AudioManager.Instance.PlayBGM(BGM.BATTLE_CLASSMATCH, -1f, 2f, 0f);
				break;
			case PvPReadyType.PM:
			case PvPReadyType.QU:
			default:
				AudioManager.Instance.PlayBGM(BGM.EVENT, -1f, 2f, 0f);
				break;
			}
		}

		public static BGM SelectBattleBGM(int cur, BattleInitialInfo battleEnv)
		{
			int battleTotal = battleEnv.BattleTotal;
			// A boss battle is the last battle of a multi-battle run. For example, total 5 with
			// cur 5 is a boss, but total 1 with cur 1 is not.
			bool isBossBattle = cur == battleTotal && cur != 1;
			if (isBossBattle)
			{
				switch (battleEnv.AreaEnv)
				{
				case Env.HEAVEN:
					return BGM.BATTLE_HEAVEN_BOSS;
				case Env.HELL:
					return BGM.BATTLE_HELL_BOSS;
				case Env.EVENT:
					if (battleEnv.IsExtremeBattle)
					{
						return BGM.BATTLE_HEAVEN_BOSS_EX;
					}
					if (battleEnv.AreaName.Contains("決戦") && battleEnv.StageName.Contains("上級"))
					{
						return BGM.BATTLE_HEAVEN_BOSS_EX;
					}
					// Falls back to the stage asset id: an id containing "hvn" gets the heaven
					// boss track, and any other id gets the hell one.
					return (!battleEnv.GetEnv(cur).StageAssetId.Contains("hvn")) ? BGM.BATTLE_HELL_BOSS : BGM.BATTLE_HEAVEN_BOSS;
				default:
					Debug.LogError(string.Format("invalid env:{0}", battleEnv.AreaEnv));
					return BGM.BATTLE_HEAVEN_BOSS;
				}
			}
			if (battleEnv.IsExtremeBattle)
			{
				return BGM.BATTLE_HARDPVP;
			}
			switch (battleEnv.AreaEnv)
			{
			case Env.HEAVEN:
				if (cur == 1)
				{
					return BGM.BATTLE_HEAVEN_1;
				}
				// With 5 battles, battle 1 gets track 1, battle 4 gets track 2, battles 2 and 3
				// get track 1, and battle 5 takes the boss branch.
				if (cur == battleTotal - 1)
				{
					return BGM.BATTLE_HEAVEN_2;
				}
				return BGM.BATTLE_HEAVEN_1;
			case Env.HELL:
				if (cur == 1)
				{
					return BGM.BATTLE_HELL_1;
				}
				if (cur == battleTotal - 1)
				{
					return BGM.BATTLE_HELL_2;
				}
				return BGM.BATTLE_HELL_1;
			case Env.EVENT:
				return BGM.EVENT;
			default:
				throw new Exception("can't decide BGM.");
			}
		}

		public static SE_BATTLE GetPieceCountSE(int i)
		{
			i = ((i <= 10) ? i : 10);
			try
			{
				// If the name is not defined, Enum.Parse throws; the error is logged and
				// COUNT_PIECE_1 is returned.
				return (SE_BATTLE)Enum.Parse(typeof(SE_BATTLE), "COUNT_PIECE_" + i);
			}
			catch (Exception ex)
			{
				Debug.LogError(string.Format("failed parse piece SE:{0}", i));
				Debug.LogError(ex.Message);
			}
			return SE_BATTLE.COUNT_PIECE_1;
		}

		public static SE_BATTLE GetComboSE(int i)
		{
			i = ((i <= 4) ? i : 4);
			try
			{
				return (SE_BATTLE)Enum.Parse(typeof(SE_BATTLE), "SKILL_COMBO_" + i);
			}
			catch (Exception ex)
			{
				Debug.LogError(string.Format("failed parse combo SE:{0}", i));
				Debug.LogError(ex.Message);
			}
			return SE_BATTLE.SKILL_COMBO_1;
		}

	}
}
