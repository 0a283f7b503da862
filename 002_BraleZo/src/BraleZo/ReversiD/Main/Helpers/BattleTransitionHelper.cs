/*
 * Caches the battle transition status fetched from BattleTransition for the current session and
 * exposes it through comparison properties. Every fetch goes through UpdateStatus, which stores
 * the value and raises StatusEvent. Both polling loops share the single mPoolingTask: each pass
 * checks status, acts on it, waits interval seconds, then restarts itself. Starting either loop
 * first stops whatever routine mPoolingTask holds.
 */
using System;
using System.Collections;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// バトルトランジションの状態を扱うヘルパークラス.
    /// </summary>
    public static class BattleTransitionHelper
    {
        #region フィールド

        /// <summary>
        /// The routine currently polling, or null when stopped; Pooling reports this.
        /// </summary>
        static Routine mPoolingTask;

        #endregion

        #region event

        /// <summary>
        /// バトルトランジション状態イベントデリゲート.
        /// </summary>
        public static event EventHandler<BattleTransitionEventArgs> StatusEvent = delegate { };

        #endregion

        #region プロパティ

        /// <summary>
        /// バトルトランジション状態.
        /// </summary>
        public static TransitionStatus Status { get; private set; }

        /// <summary>
        /// バトル終了推定時刻.
        /// </summary>
        public static double BattleEndTime
        {
            get
            {
                // Read from BattleTransition on each access rather than cached here.
                var time = BattleTransition.Instance.BattleEndTimeEstimate;
                return time;
            }
        }

        #endregion

        #region メソッド
        
        /// <summary>
        /// バトルトランジション状態が更新されるまでポーリング.
        /// </summary>
        /// <param name="callback">コールバック関数.</param>
        /// <param name="interval">ポーリング間隔(単位は秒).</param>
        public static void StartPollingUntilNewStatus( Action<TransitionStatus> callback, int interval = 5 )
        {
            // Any non-ERROR status is passed to the callback once, then polling stops. On ERROR it
            // logs and falls through to the wait and restart, so with the default of 5 it retries
            // about every 5 seconds until a usable status arrives.
            StopPolling();

            mPoolingTask = Routine.Serial(
                CheckStatus(),
                Routine.Func(()=>{
                    if( !StatusError )
                    {
                        callback( Status );
                        StopPolling();
                    }else{
                        UnityEngine.Debug.LogError("最新のTransitonStatusがErrorなのでリトライ\n");
                    }
                }),
                Routine.Wait( interval ),
                Routine.Func(()=>{
                    StartPollingUntilNewStatus(callback, interval);
                })
            );
            UnityUtils.StartCoroutine( mPoolingTask );
        }

        /// <summary>
        /// バトルトランジションの状態がNORMALになるまでポーリング.
        /// </summary>
        /// <param name="interval">ポーリング間隔(単位は秒).</param>
        public static void StartPollingUntilNormal( int interval = 10 )
        {
            // No callback here: subscribers see each fetched status through StatusEvent. Polling
            // stops once the status is NORMAL; otherwise it re-checks every interval seconds (10
            // by default).
            StopPolling();

            UnityEngine.Debug.LogWarning("<color=lime>TransitionStatusのポーリング - 開始</color>\n");

            mPoolingTask = Routine.Serial(
                CheckStatus(),
                Routine.Func(()=>{
                    if( StatusNormal )
                    {
                        UnityEngine.Debug.LogWarning("<color=lime>TransitionStatus.Normalになったので、ポーリングを停止.</color>\n");
                        StopPolling();
                    }
                }),
                Routine.Wait( interval ),
                Routine.Func(()=>{
                    StartPollingUntilNormal(interval);
                })
            );
            UnityUtils.StartCoroutine( mPoolingTask );
        }

        /// <summary>
        /// ポーリングを停止.
        /// </summary>
        public static void StopPolling()
        {
            UnityUtils.StopCoroutine( mPoolingTask );
            // Clearing the field makes Pooling report false.
            mPoolingTask = null;
        }

        /// <summary>
        /// ポーリング中かどうか.
        /// </summary>
        public static Boolean Pooling
        {
            get{
                return ( mPoolingTask != null );
            }
        }

        // ---- 判定メソッド
        
        /// <summary>
        /// バトルトランジション状態が、NORMAL状態ならtrue.
        /// </summary>
        public static bool StatusNormal
        {
            get{
                return ( Status == TransitionStatus.NORMAL );
            }
        }

        /// <summary>
        /// バトルトランジションの状態が、to Quest状態ならtrue.
        /// </summary>
        public static bool StatusToQuest
        {
            get{
                return ( Status == TransitionStatus.TO_QUEST );
            }
        }

        /// <summary>
        /// バトルトランジションの状態が、to PvP状態ならtrue.
        /// </summary>
        public static bool StatusToPvP
        {
            get {
                return ( Status == TransitionStatus.TO_PVP );
            }
        }

        /// <summary>
        /// バトルトランジションの状態が、PvPロック状態ならtrue.
        /// </summary>
        public static bool LockedPvP
        {
            get{
                // True for any of the four restriction statuses.
                return (LockedFriendBattle || LockedClassMatch || LockedColosseumBattle || LockedCupBattle);
            }
        }

        /// <summary>
        /// フレンド対戦ロック中かどうか
        /// </summary>
        public static bool LockedFriendBattle
        {
            get{ return ( Status == TransitionStatus.RESTRICTION_FRIENDS ); }
        }

        /// <summary>
        /// クラスマッチロック中かどうか
        /// </summary>
        public static bool LockedClassMatch
        {
            get{ return ( Status == TransitionStatus.RESTRICTION_CLASSMATCH ); }
        }

        /// <summary>
        /// コロッセオロック中かどうか
        /// </summary>
        public static bool LockedColosseumBattle
        {
            get { return ( Status == TransitionStatus.RESTRICTION_COLOSSEUM ); }
        }

        /// <summary>
        /// カップロック中かどうか
        /// </summary>
        public static bool LockedCupBattle
        {
            get{ return (Status == TransitionStatus.RESTRICTION_PVPCUP); }
        }

        /// <summary>
        /// ロック状態からPvPタイプを返す
        /// </summary>
        public static PvPType LockedPvPType
        {
            // Status holds one value, so at most one branch matches. When none does, it logs and
            // returns UNKNOWN.
            get
            {
                PvPType type = PvPType.UNKNOWN;

                if (LockedClassMatch)
                {
                    type = PvPType.CLASS_MATCH;
                }
                else if (LockedColosseumBattle)
                {
                    type = PvPType.COLOSSEUM;
                }
                else if (LockedCupBattle)
                {
                    type = PvPType.CUP;
                }
                else if (LockedFriendBattle)
                {
                    type = PvPType.VS_FRIEND;
                }
                else
                {
                    UnityEngine.Debug.LogError("PvPロックされていない\n");
                }

                return type;
            }
        }

        /// <summary>
        /// バトルトランジション状態が、判定が死んでいたらtrue.
        /// </summary>
        public static bool StatusError
        {
            get{
                return ( Status == TransitionStatus.ERROR );
            }
        }

        #endregion

        #region プライベートメソッド

        /// <summary>
        /// バトルトランジション状態イベント送出.
        /// </summary>
        static void DispatchEvent()
        {
            BattleTransitionEventArgs args = new BattleTransitionEventArgs( Status );
            // The sender is null because the helper is static.
            StatusEvent( null, args );
        }

        /// <summary>
        /// バトルトランジション状態更新.
        /// </summary>
        /// <param name="newStatus">新しいバトルトランジション状態.</param>
        static void UpdateStatus( TransitionStatus newStatus )
        {
            // ステータスの保存.
            Status = newStatus;

            // 変更イベントを投げる.
            DispatchEvent();
        }

        /// <summary>
        /// バトルトランジション情報取得.
        /// </summary>
        static IEnumerator CheckStatus()
        {
            // The flag is cleared inside the GetStatus callback, and the loop yields once per
            // frame until then. This makes Routine.Serial move on only after the status has been
            // updated.
            bool loading = true;

            BattleTransition.Instance.GetStatus( UserManager.Instance.Session, ( TransitionStatus newStatus ) => {
                loading = false;
                UpdateStatus( newStatus );
            } );

            while( loading )
            {
                yield return null;
            }
        }
        #endregion
    }
}
