/*
 * Turns the JSON text of an age query result into a purchase age bracket by reading age_ge once in
 * the constructor.
 */
using System;
using BraleZo.ReversiD.Models;
using UnityEngine;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    [Serializable]
    public class ImmutableSakashoGetAgeZoneModel : AppModel
    {
        public ImmutableSakashoGetAgeZoneModel(string json)
        {
            Parse(json);
        }

        public PurchaseAgeZone AgeZone { get; private set; }

        private void Parse(string json)
        {
            JSONNode node = JSONNode.Parse(json);
            int ageGe = node["age_ge"].AsInt;

            switch (ageGe)
            {
                case 0: // 0 は 15歳以下
                    AgeZone = PurchaseAgeZone.RANGE_1;
                    break;
                case 16: // 16 は 16-19歳
                    AgeZone = PurchaseAgeZone.RANGE_2;
                    break;
                case 20: // 20歳以上
                    AgeZone = PurchaseAgeZone.RANGE_3;
                    break;
                // Any other age_ge value is logged and mapped to UNKNOWN, which
                // ImmutablePurchaseAgeRangeModel's title and description show as unset.
                default:
                    Debug.LogError("Invalid `age_ge` = " + ageGe);
                    AgeZone = PurchaseAgeZone.UNKNOWN;
                    break;
            }
        }
    }
}
