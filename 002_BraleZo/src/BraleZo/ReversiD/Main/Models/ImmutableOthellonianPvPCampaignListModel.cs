/*
 * Holds the Othellonian PvP campaigns read from a JSON array and returns the first one that is
 * usable at call time.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UniLinq;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableOthellonianPvPCampaignListModel : AppModel
    {
        protected List<ImmutableOthellonianPvPCampaignModel> mList;

        public ImmutableOthellonianPvPCampaignListModel(JSONNode node)
        {
            this.mList = new List<ImmutableOthellonianPvPCampaignModel>();
            Parse(node);
        }

        public ImmutableOthellonianPvPCampaignModel GetUsableCampaign()
        {
            // Returns null when nothing passes Usable. When several are valid, the first in JSON
            // array order wins.
            return this.mList.FirstOrDefault(cp => cp.Usable());
        }

        private void Parse(JSONNode node)
        {
            // A null node only logs a warning and keeps the list empty, so callers get null from
            // GetUsableCampaign rather than an exception.
            if (node == null)
            {
                Debug.LogWarning("Othellonian campaign is empty.");
                return;
            }

            var array = node.AsArray;

            foreach (JSONNode cp in array)
            {
                mList.Add(new ImmutableOthellonianPvPCampaignModel(cp));
            }
        }
    }
}
