/*
 * Loads and tracks battle sound banks and voice banks, and defines the CharaVoice key that pairs a
 * chara id with a voice id. Each loading coroutine starts a load through AudioUtils, then yields
 * once per frame until the request's keepWaiting turns false. Three static lists, shared by all
 * calls, remember what was requested. They keep voices and named banks from being requested twice,
 * and they let UnoadAll release everything tracked and clear the lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Presentations
{

    public struct CharaVoice
    {
        public string CharaId;
        public string VoiceId;

        /// <summary>
        /// Combines the two id hashes with XOR, so both ids must be non-null. Because XOR is
        /// symmetric, swapping the ids gives the same hash.
        /// </summary>
        public static int GetHashCode(CharaVoice bx)
        {
            return (bx.CharaId.GetHashCode() ^ bx.VoiceId.GetHashCode()).GetHashCode();
        }

        public static bool Equals(CharaVoice b1, CharaVoice b2)
        {
            return EqualityComparer<CharaVoice>.Default.Equals(b1, b2);
        }
    }

    public static class BattleAudioBank
    {
        private static List<string> _loadedVoiceIds = new List<string>();
        private static List<AudioBankType> _loadedAudioBanks = new List<AudioBankType>();
        private static List<string> _loadedAudioBankNames = new List<string>();

        public static IEnumerator LoadStartUpBank()
        {
            return WaitLoadBank(LoadBank(AudioBankType.BATTLE_BEGIN));
        }

        public static IEnumerator LoadBasicBank()
        {
            // On first play the EMBED global, BGM and opening banks go straight to AudioUtils and
            // are not added to _loadedAudioBanks, so UnoadAll leaves them loaded. The battle banks
            // go through LoadBanks and are tracked.
            return ApplicationSettings.IsGameModeFirstPlay ?
                Routine2.Serial(
                    WaitLoadBank(AudioUtils.LoadBanks(AudioBankType.EMBED_GLOBAL, AudioBankType.EMBED_BGM, AudioBankType.EMBED_OPENING))
                    , WaitLoadBank(LoadBanks(AudioBankType.EMBED_BATTLE_MAIN, AudioBankType.EMBED_BATTLE_END))
                ) : WaitLoadBank(LoadBanks(AudioBankType.BATTLE_MAIN, AudioBankType.EMBED_BATTLE_MAIN, AudioBankType.BATTLE_END, AudioBankType.EMBED_BATTLE_END, AudioBankType.MAIN_BATTLE));
        }

        private static IEnumerator WaitLoadBank(UnityEngine.CustomYieldInstruction request)
        {
            while (request.keepWaiting)
            {
                yield return null;
            }
        }

        public static IEnumerator LoadVoice(string[] voiceIds)
        {
            var mergedVoices = new List<string>();
            // Ids are recorded before the load finishes, which also drops repeats within voiceIds.
            // If every id is already loaded, the load is still requested, with an empty array.
            foreach (var voiceId in voiceIds)
            {
                if (_loadedVoiceIds.Contains(voiceId))
                    continue;
                mergedVoices.Add(voiceId);
                _loadedVoiceIds.Add(voiceId);
            }
            var request = AudioUtils.LoadBattleVoiceBanks(mergedVoices.ToArray());
            while (request.keepWaiting)
            {
                yield return null;
            }
        }

        public static IEnumerator LoadVoiceForOpeningBattle()
        {
            string[] names = { "g809b", "d804b", "d805b", "g807b" };
            return LoadVoice(names);
        }

        public static IEnumerator LoadSpecialBanks(string[] eventNames)
        {
            var names = new List<String>();
            for (int i = 0, lengtg = eventNames.Length; i < lengtg; ++i)
            {
                string bankName;
                // Event names with no bank mapping are skipped. Each bank name is requested at
                // most once until UnoadAll clears the list.
                if (AudioManager.TryGetAudioBankName(eventNames[i], out bankName))
                {
                    if (!_loadedAudioBankNames.Contains(bankName))
                    {
                        names.Add(bankName);
                        _loadedAudioBankNames.Add(bankName);
                    }
                }
            }
            var request = AudioUtils.LoadBanks(names.ToArray());
            while (request.keepWaiting)
            {
                yield return null;
            }
        }

        public static void UnoadAll()
        {
            // Each list is cleared right after its unload call, so later loads request those banks
            // again.
            AudioUtils.UnloadBanks(_loadedAudioBanks.ToArray());
            _loadedAudioBanks.Clear();
            AudioUtils.UnloadBattleVoiceBanks(_loadedVoiceIds.ToArray());
            _loadedVoiceIds.Clear();

            AudioUtils.UnloadBanks(_loadedAudioBankNames.ToArray());
            _loadedAudioBankNames.Clear();
        }

        private static AudioLoadBankOperation LoadBank(AudioBankType bankType)
        {
            // Bank types are appended without a duplicate check, so a type loaded twice appears
            // twice in the array passed to UnloadBanks.
            _loadedAudioBanks.Add(bankType);

            return AudioUtils.LoadBank(bankType);
        }

        private static AudioLoadBanksOperation LoadBanks(params AudioBankType[] bankTypes)
        {
            foreach (var type in bankTypes)
            {
                _loadedAudioBanks.Add(type);
            }

            return AudioUtils.LoadBanks(bankTypes);
        }


    }
}
