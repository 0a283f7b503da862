/*
 * Pre-checks for the two gacha kinds against the current user's state. Both check box capacity
 * first, so a full normal or reinforce box returns MAX_BOX_SLOT even when currency is also short.
 * Only then is the cost compared, and a balance exactly equal to the cost passes.
 */
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class GachaValidator
    {
        public static GachaDisableReason ValidatePremium(int needStarPiece)
        {
            if (UserManager.Instance.User.IsOverMaxNormalBoxSlot || UserManager.Instance.User.IsOverMaxReinforceBoxSlot)
            {
                return GachaDisableReason.MAX_BOX_SLOT;
            }

            if (UserManager.Instance.User.VC < needStarPiece)
            {
                return GachaDisableReason.SHORT_STARPIECE;
            }

            return GachaDisableReason.OK;
        }

        public static GachaDisableReason ValidateGold(int needGold)
        {
            if (UserManager.Instance.User.IsOverMaxNormalBoxSlot || UserManager.Instance.User.IsOverMaxReinforceBoxSlot)
            {
                return GachaDisableReason.MAX_BOX_SLOT;
            }

            if (UserManager.Instance.User.Gold < needGold)
            {
                return GachaDisableReason.SHORT_GOLD;
            }

            return GachaDisableReason.OK;
        }
    }
}
