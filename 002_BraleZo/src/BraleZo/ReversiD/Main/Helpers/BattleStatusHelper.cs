/*
 * Tracks whether the player may enter battles as a TransitionStatus and derives flags from it:
 * normal, to quest, to PvP, error, and which PvP mode is restricted. CheckStatus asks
 * BattleTransition.GetStatus with the user's session and yields each frame until the callback
 * arrives. It then stores the status through UpdateStatus, which notifies handlers added with
 * RegisterEvent. Two polling loops repeat CheckStatus, wait and restart themselves: one until a
 * non-error status can be passed to a callback, the other until the status is NORMAL. Starting
 * either loop first stops the one held in mPoolingTask, so only one is referenced at a time.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// バトルの可否
    /// </summary>
    public static class BattleStatusHelper
    {
        /// <summary>
        /// ADD: 2017/12 実装
        /// </summary>
        /// <value><c>true</c> if this instance is displayed home penalty pv p alert; otherwise, <c>false</c>.</value>
        public static bool IsDisplayedHomePenaltyPvPAlert { get; set; }

        /// <summary>
        /// ADD: 2017/12 実装
        /// </summary>
        /// <value><c>true</c> if this instance is displayed home penalty complete alert; otherwise, <c>false</c>.</value>
        public static bool IsDisplayedHomePenaltyCompleteAlert { get; set; }

        /// <summary>
        /// ADD: 2017/12 実装
        /// </summary>
        /// <value><c>true</c> if this instance home penalty pv p complete alerted; otherwise, <c>false</c>.</value>
        public static bool HomePenaltyPvPCompleteAlertRequired
        {
            // True only while the status is TO_PVP and the completion alert flag is unset. Once
            // the caller sets the flag, this stays false until ResumePvPBattle clears it.
            get { return !IsDisplayedHomePenaltyCompleteAlert && StatusToPvP; }
        }

        /// <summary>
        /// ADD: 2017/12 実装
        /// </summary>
        /// <value><c>true</c> if this instance home penalty pv p alerted; otherwise, <c>false</c>.</value>
        public static bool HomePenaltyPvPAlertRequired
        {
            // True while any PvP restriction status holds and the alert has not been flagged as
            // shown; for example, RESTRICTION_COLOSSEUM with the flag false gives true.
            get { return !IsDisplayedHomePenaltyPvPAlert && IsPvPPenalty; }
        }

        /// <summary>
        /// Written only by UpdateStatus, so it changes only when a CheckStatus request completes.
        /// </summary>
        public static TransitionStatus Status { get; private set; }

        public static double BattleEndTime
        {
            // Read from BattleTransition on each access; nothing is cached here.
            get { return BattleTransition.Instance.BattleEndTimeEstimate; }
        }

        /// <summary>
        /// Starts with an empty handler, so DispatchEvent can invoke it with no subscribers and
        /// removing every subscriber still leaves the no-op.
        /// </summary>
        private static event EventHandler<BattleStatusEventArgs> mStatusEvent =
            (sender, e) => { };

        /// <summary>
        /// Non-null while a polling loop is held; Pooling reports exactly that.
        /// </summary>
        private static Routine mPoolingTask;

        public static bool Pooling
        {
            get { return mPoolingTask != null; }
        }

        public static bool StatusNormal
        {
            get { return Status == TransitionStatus.NORMAL; }
        }

        public static bool StatusToQuest
        {
            get { return Status == TransitionStatus.TO_QUEST; }
        }

        public static bool StatusToPvP
        {
            get { return Status == TransitionStatus.TO_PVP; }
        }

        public static bool IsPvPPenalty
        {
            get
            {
                // Covers the four RESTRICTION_ statuses; TO_PVP, TO_QUEST and ERROR are not
                // penalties.
                return IsFriendBattlePenalty ||
                    IsClassMatchPenalty ||
                    IsColosseumPenalty ||
                    IsCupPenalty;
            }
        }

        public static bool IsFriendBattlePenalty
        {
            get { return Status == TransitionStatus.RESTRICTION_FRIENDS; }
        }

        public static bool IsClassMatchPenalty
        {
            get { return Status == TransitionStatus.RESTRICTION_CLASSMATCH; }
        }

        public static bool IsColosseumPenalty
        {
            get { return Status == TransitionStatus.RESTRICTION_COLOSSEUM; }
        }

        public static bool IsCupPenalty
        {
            get { return Status == TransitionStatus.RESTRICTION_PVPCUP; }
        }

        public static PvPType IsPenaltyPvPType
        {
            get
            {
                // Status holds one value, so at most one branch matches and the branch order does
                // not change the result; with no restriction the result is UNKNOWN.
                var retType = PvPType.UNKNOWN;

                if (IsClassMatchPenalty)
                {
                    retType = PvPType.CLASS_MATCH;
                }
                else if (IsColosseumPenalty)
                {
                    retType = PvPType.COLOSSEUM;
                }
                else if (IsCupPenalty)
                {
                    retType = PvPType.CUP;
                }
                else if (IsFriendBattlePenalty)
                {
                    retType = PvPType.VS_FRIEND;
                }

                return retType;
            }
        }

        public static bool StatusError
        {
            get { return Status == TransitionStatus.ERROR; }
        }

        public static bool IsRestrictionPvP
        {
            // Any status other than NORMAL counts here, including TO_QUEST, TO_PVP and ERROR, not
            // only the restriction statuses.
            get { return Status != TransitionStatus.NORMAL; }
        }

        public static void RegisterEvent(EventHandler<BattleStatusEventArgs> action)
        {
            // Removing first keeps the same handler from being added twice, which would call it
            // twice per dispatch.
            UnregisterEvent(action);
            mStatusEvent += action;
        }

        public static void UnregisterEvent(EventHandler<BattleStatusEventArgs> action)
        {
            mStatusEvent -= action;
        }

        /// <summary>
        /// バトルの可否を定期的に問い合わせる。
        /// </summary>
        public static void StartPollingUntilNewStatus(Action<TransitionStatus> callback, int interval = 5)
        {
            // Replaces any running loop of either kind.
            StopPolling();
            mPoolingTask = Routine.Serial(
                CheckStatus(),

                Routine.Func(() =>
                    {
                        // A non-error status goes to the callback once and polling stops. On ERROR
                        // the routine logs, waits interval and then starts a fresh loop.
                        if (!StatusError)
                        {
                            callback(Status);
                            StopPolling();
                        }
                        else
                        {
                            UnityEngine.Debug.LogError("最新のTransitonStatusがErrorなのでリトライ\n");
                        }
                    }),

                Routine.Wait(interval),

                Routine.Func(() =>
                    {
                        // Restarts by building a new routine instead of looping; the restart calls
                        // StopPolling and replaces mPoolingTask.
                        StartPollingUntilNewStatus(callback, interval);
                    }));
            UnityUtils.StartCoroutine(mPoolingTask);
        }

        /// <summary>
        /// バトルの可否を定期的に問い合わせる。
        /// </summary>
        public static void StartPollingUntilNormal(int interval = 10)
        {
            StopPolling();
            UnityEngine.Debug.LogWarning("<color=lime>TransitionStatusのポーリング - 開始</color>\n");

            mPoolingTask = Routine.Serial(
                CheckStatus(),

                Routine.Func(() =>
                    {
                        // Every status other than NORMAL, ERROR included, keeps the loop going.
                        if (StatusNormal)
                        {
                            UnityEngine.Debug.LogWarning("<color=lime>TransitionStatus.Normalになったので、ポーリングを停止.</color>\n");
                            StopPolling();
                        }
                    }),

                Routine.Wait(interval),

                Routine.Func(() =>
                    {
                        StartPollingUntilNormal(interval);
                    }));

            UnityUtils.StartCoroutine(mPoolingTask);
        }

        public static void StopPolling()
        {
            UnityUtils.StopCoroutine(mPoolingTask);
            // Clearing the field makes Pooling report false.
            mPoolingTask = null;
        }

        private static void DispatchEvent()
        {
            var args = new BattleStatusEventArgs(Status);
            mStatusEvent(null, args);
        }

        private static void UpdateStatus(TransitionStatus newStatus)
        {
            // The value is stored before dispatch, so handlers that read Status see the new value.
            Status = newStatus;
            DispatchEvent();
        }

        private static IEnumerator CheckStatus()
        {
            // The GetStatus callback clears this flag; the loop below keeps yielding one frame at
            // a time until it does.
            bool loading = true;
            var bridge = BattleTransition.Instance;
            bridge.GetStatus(UserManager.Instance.Session, newStatus =>
                {
                    loading = false;
                    UpdateStatus(newStatus);
                });
            
            while (loading)
            {
                yield return null;
            }
        }
    }
}
