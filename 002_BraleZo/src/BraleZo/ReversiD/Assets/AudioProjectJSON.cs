/*
 * Builds a serializable audio project from resource settings. Settings are grouped into banks by
 * bank name, and each setting adds one event and one resource that share the path directory/name.
 * On devices whose model appears in StaticData's DealStreamProblemDevices list, either as reported
 * or with spaces removed, every resource's load type becomes buffer. Bank order follows the
 * dictionary's enumeration of its values.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Models;
using System;

namespace BraleZo.ReversiD.Assets
{
    [Serializable]
    public class AudioProjectJSON
    {
        public List<AudioBankJSON> audioBanks = new List<AudioBankJSON>();

        // データを入れて作る
        public AudioProjectJSON(AudioResourceSetting[] resourceSettings, string audioFileDirectory)
        {
            string deviceModel = UnityEngine.SystemInfo.deviceModel;
            // Example: a model "A B 1" matches a list entry of either "A B 1" or "AB1".
            bool existDeviceModel = !string.IsNullOrEmpty(deviceModel)
                && (StaticData.Instance.DealStreamProblemDevices.Contains(deviceModel) || StaticData.Instance.DealStreamProblemDevices.Contains(deviceModel.Replace(" ", string.Empty)));

            var banks = new Dictionary<string, AudioBankJSON>();

            foreach (var resourceSetting in resourceSettings)
            {
                var bankName = resourceSetting.GetBankName();
                var bank = default(AudioBankJSON);

                // The first setting with a bank name creates that bank; later settings with the
                // same name append to it.
                if (!banks.TryGetValue(bankName, out bank))
                {
                    bank = new AudioBankJSON();
                    bank.name = bankName;
                    bank.audioEvents = new List<AudioEventJSON>();
                    bank.audioResources = new List<AudioResourceJSON>();
                    banks.Add(bankName, bank);
                }

                // This shared name links each event to its resource entry.
                var resourceName = audioFileDirectory + "/" + resourceSetting.name; // リソース名はディレクトリに合わせる

                var audioEvent = new AudioEventJSON();
                audioEvent.name = resourceSetting.name;
                audioEvent.channel = resourceSetting.GetChannel();
                audioEvent.resourceName = resourceName;
                audioEvent.startVolume = ToRoundDown(resourceSetting.startVolume);
                audioEvent.loop = resourceSetting.loop;
                // multiPlayable settings get a maxCount of 10; all others get 1.
                audioEvent.maxCount = resourceSetting.multiPlayable ? 10 : 1;
                bank.audioEvents.Add (audioEvent);

                var resource = new AudioResourceJSON();
                resource.name = resourceName;
                // Enum names are lowercased, so BUFFER becomes "buffer".
                resource.type = existDeviceModel ? AudioResourceLoadType.BUFFER.ToString().ToLower() : resourceSetting.loadType.ToString().ToLower();
                resource.format = resourceSetting.format.ToString().ToLower();
                resource.channelCount = AudioDefinition.ToChannelCount(resourceSetting.channelType);
                bank.audioResources.Add (resource);
            }

            audioBanks = new List<AudioBankJSON>(banks.Values);
        }

        static double ToRoundDown(float value)
        {
            // Truncates to two decimals; example: 0.756 gives floor(75.6) = 75, then 0.75.
            return UnityEngine.Mathf.Floor(value * 100f) * 0.01;
        }
    }
}
