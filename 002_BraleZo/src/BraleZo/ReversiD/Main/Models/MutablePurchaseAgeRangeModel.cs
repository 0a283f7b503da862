/*
 * Purchase age range model, parsed like its immutable base, whose inherited MonthlyAmount can be
 * overwritten in place through ChangeMonthlyAmount.
 */
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
    public class MutablePurchaseAgeRangeModel : ImmutablePurchaseAgeRangeModel
    {
        public MutablePurchaseAgeRangeModel(JSONNode node) : base(node)
        {
        }

        public void ChangeMonthlyAmount(int newValue)
        {
            this.MonthlyAmount = newValue;
        }
    }
}
