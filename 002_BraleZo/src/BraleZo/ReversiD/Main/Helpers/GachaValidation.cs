/*
 * Checks whether a premium or a gold gacha can be drawn. A full card box is tested before the
 * currency, so MAX_BOX_SLOT wins when both checks fail.
 */
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class GachaValidation
    {
        public static GachaDisableReason ValidatePremium(int needStarPiece)
        {
            // カードBOXが一杯
            if (UserManager.Instance.User.OverMaxBoxSlot)
            {
                return GachaDisableReason.MAX_BOX_SLOT;
            }

            // スターピース不足
            if (UserManager.Instance.User.VC < needStarPiece)
            {
                // Fails only when VC is strictly smaller than the cost; an equal balance passes.
                return GachaDisableReason.SHORT_STARPIECE;
            }

            return GachaDisableReason.OK;
        }

        public static GachaDisableReason ValidateGold(int needGold)
        {
            // カードBOXが一杯
            if (UserManager.Instance.User.OverMaxBoxSlot)
            {
                return GachaDisableReason.MAX_BOX_SLOT;
            }

            // 所持ゴールド不足
            if (UserManager.Instance.User.Gold < needGold)
            {
                // Same rule for gold: 500 gold against a cost of 500 passes, and 499 gives
                // SHORT_GOLD.
                return GachaDisableReason.SHORT_GOLD;
            }

            return GachaDisableReason.OK;
        }
    }
}
