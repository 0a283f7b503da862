/*
 * Loads and unloads the battle's audio banks and character voice banks, recording in static lists
 * what it has requested so that UnoadAll can unload it all together. The Load methods return
 * coroutines that poll the AudioUtils request once per frame until it stops waiting. LoadVoice and
 * LoadSpecialBanks skip ids or bank names already recorded. CharaVoice pairs a character id with a
 * voice id.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Presentations
{
    public struct CharaVoice
    {
        public string CharaId;
        public string VoiceId;

        public static int GetHashCode(CharaVoice bx)
        {
            // The hash XORs the hashes of the two ids, so both must be non-null.
            return (bx.CharaId.GetHashCode() ^ bx.VoiceId.GetHashCode()).GetHashCode();
        }

        public static bool Equals(CharaVoice b1, CharaVoice b2)
        {
            // The default comparer compares the two field values of the struct.
            return EqualityComparer<CharaVoice>.Default.Equals(b1, b2);
        }
    }

    public static class BattleAudioBank
    {
        /// <summary>
        /// These three lists hold what UnoadAll will release, each in its own AudioUtils unload
        /// call.
        /// </summary>
        private static List<string> _loadedVoiceIds = new List<string>();
        private static List<AudioBankType> _loadedAudioBanks = new List<AudioBankType>();
        private static List<string> _loadedAudioBankNames = new List<string>();

        public static IEnumerator LoadStartUpBank()
        {
            return WaitLoadBank(LoadBank(AudioBankType.BATTLE_BEGIN));
        }

        public static IEnumerator LoadBasicBank()
        {
            if (ApplicationSettings.IsGameModeFirstPlay)
            {
                // In first-play mode only embedded banks load. The first three go straight through
                // AudioUtils and so are not recorded in _loadedAudioBanks.
                return Routine2.Serial(
                    WaitLoadBank(AudioUtils.LoadBanks(AudioBankType.EMBED_GLOBAL, AudioBankType.EMBED_BGM, AudioBankType.EMBED_OPENING)),
                    WaitLoadBank(LoadBanks(AudioBankType.EMBED_BATTLE_MAIN, AudioBankType.EMBED_BATTLE_END)));
            }
            return WaitLoadBank(LoadBanks(
                AudioBankType.BATTLE_MAIN,
                AudioBankType.EMBED_BATTLE_MAIN,
                AudioBankType.BATTLE_END,
                AudioBankType.EMBED_BATTLE_END,
                AudioBankType.MAIN_BATTLE));
        }

        private static IEnumerator WaitLoadBank(UnityEngine.CustomYieldInstruction request)
        {
            // The loop yields once per frame until the load request stops waiting.
            while (request.keepWaiting)
            {
                yield return null;
            }
        }

        public static IEnumerator LoadVoice(string[] voiceIds)
        {
            var netVoice = new List<string>();
            foreach (var voiceId in voiceIds)
            {
                // An id is recorded as soon as it is requested, before loading finishes, so a
                // second call with the same id skips it.
                if (!_loadedVoiceIds.Contains(voiceId))
                {
                    netVoice.Add(voiceId);
                    _loadedVoiceIds.Add(voiceId);
                }
            }

            var request = AudioUtils.LoadBattleVoiceBanks(netVoice.ToArray());
            while (request.keepWaiting)
            {
                yield return null;
            }
        }

        public static IEnumerator LoadVoiceForOpeningBattle()
        {
            var voice = new string[] { "g809b", "d804b", "d805b", "g807b" };
            return LoadVoice(voice);
        }

        public static IEnumerator LoadSpecialBanks(string[] eventNames)
        {
            var banksToLoad = new List<string>();
            for (int i = 0, n = eventNames.Length; i < n; ++i)
            {
                string bankName;
                // An event name with no known bank, or whose bank is already recorded, adds
                // nothing to the load request.
                if (AudioManager.TryGetAudioBankName(eventNames[i], out bankName)
                   && !_loadedAudioBankNames.Contains(bankName))
                {
                    banksToLoad.Add(bankName);
                    _loadedAudioBankNames.Add(bankName);
                }
            }

            var request = AudioUtils.LoadBanks(banksToLoad.ToArray());
            while (request.keepWaiting)
            {
                yield return null;
            }
        }

        public static void UnoadAll()
        {
            // Each list is cleared after its unload call, so a later load starts with empty
            // records.
            AudioUtils.UnloadBanks(_loadedAudioBanks.ToArray());
            _loadedAudioBanks.Clear();

            AudioUtils.UnloadBattleVoiceBanks(_loadedVoiceIds.ToArray());
            _loadedVoiceIds.Clear();

            AudioUtils.UnloadBanks(_loadedAudioBankNames.ToArray());
            _loadedAudioBankNames.Clear();
        }

        private static AudioLoadBankOperation LoadBank(AudioBankType bankType)
        {
            // The bank type is recorded even when it is already in the list, so repeated loads add
            // duplicate entries.
            _loadedAudioBanks.Add(bankType);
            return AudioUtils.LoadBank(bankType);
        }

        private static AudioLoadBanksOperation LoadBanks(params AudioBankType[] bankTypes)
        {
            foreach (var bankType in bankTypes)
            {
                _loadedAudioBanks.Add(bankType);
            }
            return AudioUtils.LoadBanks(bankTypes);
        }
    }
}
