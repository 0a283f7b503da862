/*
 * Decides whether the user can start a battle that costs a given stamina. The rules run in a fixed
 * order and the first one that fails names the reason.
 */
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Helpers
{
    public enum BattleDisableReason
    {
        OK, // OK
        STAMINA_SHORT, // スタミナが足りない場合
        MAX_BOX_SLOT, // カードボックスが一杯でカードが増やせない場合
        STAMINA_CONSUMED, // スタミナが消費しているので回復させなければいけない
    }

    public static class CanBattleValidation
    {
        public static BattleDisableReason Check(int needStamina)
        {
            // 最大値が足りないか、現在値が足りなければ「スタミナ不足」
            if (UserManager.Instance.User.CurrentStamina < needStamina && UserManager.Instance.User.MaxStamina < needStamina) {
                // Requires both values to fall short; for example, need 30 with current 10 and max
                // 25 gives STAMINA_SHORT.
                return BattleDisableReason.STAMINA_SHORT;
            }

            // カードBOXが一杯
            if (UserManager.Instance.User.OverMaxBoxSlot)
            {
                // Checked before the current-stamina case, so a full box outranks merely having to
                // recover stamina.
                return BattleDisableReason.MAX_BOX_SLOT;
            }

            // スタミナの現在値が足りない場合は新しくスタミナの消費が発生
            if (UserManager.Instance.User.CurrentStamina < needStamina) {
                // Reached when max covers the cost but current does not; for example, need 30 with
                // current 10 and max 50.
                return BattleDisableReason.STAMINA_CONSUMED;
            }

            return BattleDisableReason.OK;
        }
    }
}
