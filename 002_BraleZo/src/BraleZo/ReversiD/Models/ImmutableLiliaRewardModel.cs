/*
 * Parses a reward entry whose type is "lilia_<n>" into a VC count, title, message, new status
 * string and a LiliaStatusBit. CreateIfExists scans a rewards array for the first entry whose
 * "type" equals the requested one. CreateWithMessage builds a model from a node, then replaces its
 * NewLiliaStatus with the given value.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Models
{
    public class ImmutableLiliaRewardModel : AppModel
    {
        public ImmutableLiliaRewardModel(JSONNode node)
        {
            Parse(node);
        }

        public static ImmutableLiliaRewardModel CreateIfExists(string destType, JSONNode rewards)
        {
            // Returns null when rewards is null, not an array, or has no entry of destType; if
            // types repeat, the first match is used.
            if (rewards == null || rewards.AsArray == null)
            {
                return null;
            }

            var rewardsArray = rewards.AsArray;
            if (rewardsArray == null)
            {
                return null;
            }

            foreach (JSONNode child in rewardsArray)
            {
                var sampleType = ParseJSONValue<string>(child, "type", null);
                if (sampleType == destType)
                {
                    return new ImmutableLiliaRewardModel(child);
                }
            }
            return null;
        }

        public static ImmutableLiliaRewardModel CreateWithMessage(string newStatus, JSONNode node)
        {
            var liliaRewardModel = new ImmutableLiliaRewardModel(node);
            // Replaces whatever "lilia_status" Parse read, even when newStatus is null.
            liliaRewardModel.NewLiliaStatus = newStatus;

            return liliaRewardModel;
        }

        public int VCCount { get; private set; }
        public string Title { get; private set; }
        public string Message { get; private set; }

        public LiliaStatusBit TargetBit { get; private set; }

        public string NewLiliaStatus { get; private set; }

        public override string ToString()
        {
            return
                string.Format(
                "[ImmutableLiliaRewardModel: VCCount={0}, Title={1}, Message={2}, TargetBit={3}, NewLiliaStatus={4}]"
                , VCCount, Title, Message, TargetBit, NewLiliaStatus);
        }

        private void Parse(JSONNode node)
        {
            VCCount = ParseJSONValue<int>(node, "vc", 0);
            Title = ParseJSONValue<string>(node, "title", string.Empty);
            Message = ParseJSONValue<string>(node, "text", string.Empty);
            NewLiliaStatus = ParseJSONValue<string>(node, "lilia_status", null);
            string type = ParseJSONValue<string>(node, "type", null);

            if (!string.IsNullOrEmpty(type) && type.Contains("lilia_"))
            {
                try
                {
                    // Everything after the first six characters is parsed as the number, so
                    // "lilia_3" gives 3. A non-numeric remainder throws and is caught below,
                    // setting UNKNOWN.
                    int parsedInt = Int32.Parse(type.Substring(6));
                    // Values above 6 leave TargetBit unassigned and log nothing.
                    if (parsedInt <= 6)
                    {
                        TargetBit = (LiliaStatusBit)parsedInt;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("LiliaStatusが不正\n" + ex.ToString());
                    TargetBit = LiliaStatusBit.UNKNOWN;
                }
            }
            else
            {
                // A missing or empty type, or one without "lilia_", is logged as invalid and gets
                // UNKNOWN.
                TargetBit = LiliaStatusBit.UNKNOWN;
                Debug.LogError("リリアなびの報酬データが不正です。\n" + node);
            }
        }
    }
}
