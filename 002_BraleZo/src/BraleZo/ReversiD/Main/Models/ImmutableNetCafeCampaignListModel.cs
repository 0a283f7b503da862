/*
 * Holds the net cafe campaigns read from a JSON array and picks the first one whose Usable check
 * passes at call time.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UniLinq;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableNetCafeCampaignListModel : AppModel
    {
        protected List<ImmutableNetCafeCampaignModel> mList;

        public ImmutableNetCafeCampaignListModel(JSONNode node)
        {
            this.mList = new List<ImmutableNetCafeCampaignModel>();
            Parse(node);
        }

        /// <summary>
        /// Returns null when the list is empty or no entry passes Usable. When several are valid,
        /// the order of the JSON array decides which one is returned.
        /// </summary>
        public ImmutableNetCafeCampaignModel GetUsableCampaign()
        {
            return this.mList.FirstOrDefault(cp => cp.Usable());
        }

        private void Parse(JSONNode node)
        {
            // A null node logs a warning and leaves the list empty instead of failing, so
            // GetUsableCampaign then returns null.
            if (node == null)
            {
                Debug.LogWarning("NetCafe campaign is empty.");
                return;
            }

            var array = node.AsArray;

            foreach (JSONNode cp in array)
            {
                mList.Add(new ImmutableNetCafeCampaignModel(cp));
            }
        }
    }
}
