/*
 * Decides whether the player may start a battle and reports one BattleDisableReason through a
 * callback. Check starts a coroutine that first waits for CheckPenalty to finish polling the
 * battle status and then tests the status flags in a fixed order: interrupted CPU battle, unshown
 * PvP penalty result, active PvP penalty. Only when none of these apply does it fall through to
 * CheckUserStatus for stamina and box slot limits. The first matching reason wins, and OK means
 * nothing blocks the battle.
 */
using System.Collections;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Bridge;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class CanBattleValidator
    {
        public static void Check(int requireStamina, System.Action<BattleDisableReason> callback)
        {
            // CheckPenalty runs first, so the BattleStatusHelper flags read in the next step
            // reflect the freshly polled status.
            var routine = Routine2.Serial(
                CheckPenalty(),
                Routine2.Func(() => {
                    BattleDisableReason result = BattleDisableReason.OK;
                    if (BattleStatusHelper.StatusToQuest) {
                        Debug.LogWarning("中断されたCPUバトルが存在する状態");
                        result = BattleDisableReason.EXIST_UNCOMPLETE_CPU_BATTLE;
                    } else
                    if (BattleStatusHelper.StatusToPvP) {
                        Debug.LogWarning("PvPのペナルティが完了しているが、まだ結果を表示していない状態");
                        result = BattleDisableReason.PVP_PENALTY_RESULT;
                    } else
                    if (BattleStatusHelper.IsPvPPenalty) {
                        Debug.LogWarning("PvPのペナルティ中");
                        result = BattleDisableReason.PVP_PENALTY_NOW;
                    } else {
                        result = CheckUserStatus(requireStamina);
                    }
                    callback(result);
                })
            );
            UnityUtils.StartCoroutine(routine);
        }

        // バトル前チェック
        // 必要なスタミナと、ユーザーの状態をチェック。
        public static BattleDisableReason CheckUserStatus(int needStamina)
        {
            // スタミナが足りない
            if (UserManager.Instance.User.CurrentStamina < needStamina && UserManager.Instance.User.MaxStamina < needStamina) {
                // STAMINA_SHORT applies only when the need exceeds both current and max stamina.
                // For example, need 30 with current 10 and max 50 skips this and ends at
                // STAMINA_CONSUMED unless the box slot check fails first.
                return BattleDisableReason.STAMINA_SHORT;
            }

            // カードの入手上限を超えている
            if (UserManager.Instance.User.IsOverMaxNormalBoxSlot || UserManager.Instance.User.IsOverMaxReinforceBoxSlot) {
                return BattleDisableReason.MAX_BOX_SLOT;
            }

            // ソロバトルごとにスタミナが増減する奴用。
            if (UserManager.Instance.User.CurrentStamina < needStamina) {
                // This is reached when the need fits within max stamina but not within current
                // stamina.
                return BattleDisableReason.STAMINA_CONSUMED;
            }

            return BattleDisableReason.OK;
        }


        static IEnumerator CheckPenalty()
        {
            // The loop below ends only when the polling callback clears this flag, or at once when
            // first play is not completed and polling never starts.
            var checking = true;
            if (FirstPlayHelper.Completed) {
                BattleStatusHelper.StartPollingUntilNewStatus((newStatus) => {
                    checking = false;
                }, 5);
            } else {
                checking = false;
            }
            while (checking) {
                yield return null;
            }
            // StopPolling runs on both paths, including the one where polling was never started.
            BattleStatusHelper.StopPolling();
        }
    }
}
