/*
 * Shows either the PvP penalty button with a minutes-and-seconds countdown or the penalty-ended
 * button, and wires each button to its callback. Setup reads the remaining time in milliseconds,
 * finds both buttons by child name and shows one of them. While the penalty is active, it also
 * starts a countdown coroutine that ticks once a second. EndPanalty swaps to the ended button and
 * stops every coroutine on this component, which ends the countdown.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using BraleZo.ReversiD.UGUI;

namespace BraleZo.ReversiD.Main.Views.Battle {
    /**
	 * バトルトップのペナルティビュー
	 */
    public class BattleTopPenaltyView : UGUIView
    {
        #region [Variables]
        // 残り時間
        int mRestTime;
        // 結果表示時のコールバック
        UnityAction mResultSelectCallback;
        // PvPペナルティボタン選択時のコールバック
        UnityAction mPvPPenaltyCallback;
        // PvPペナルティ中ボタンのルートオブジェクト
        GameObject mAIBatlte;
        // 分
        TextMeshProUGUI mMinutes;
        // 秒
        TextMeshProUGUI mSeconds;
        // ペナルティ終了ボタンのルートオブジェクト
        GameObject mAIBatlteEnd;
        #endregion

        #region [Methods]
        /**
		 * セットアップ
		 */
        public void Setup( bool isPenaltyNow, int restTime, UnityAction resultSelectCallback, UnityAction pvpPenaltyCallback ) {
            base.Setup();

            // メンバ変数にセットする
            mRestTime = restTime;
            mPvPPenaltyCallback = pvpPenaltyCallback;
            mResultSelectCallback = resultSelectCallback;

            // PvPペナルティ中ボタン
            mAIBatlte = transform.Find( "AIBattle" ).gameObject;
            mMinutes = mAIBatlte.transform.Find( "Minutes" ).GetComponent<TextMeshProUGUI>();
            mSeconds = mAIBatlte.transform.Find( "Seconds" ).GetComponent<TextMeshProUGUI>();
            // Called before the countdown starts, so the text is correct on the first frame
            // instead of only after one second.
            SetRestTime();
            // PvPペナルティ終了ボタン
            mAIBatlteEnd = transform.Find( "AIBattleEnd" ).gameObject;
            // ペナルティ中状態によってどっちのボタンを表示するか変わる
            mAIBatlte.SetActive( isPenaltyNow );
            // Only one of the two buttons is active at a time.
            mAIBatlteEnd.SetActive( !isPenaltyNow );
            // ボタンにコールバックを登録
            Button pvpPenaltyButton = mAIBatlte.GetComponent<Button>();
            if ( pvpPenaltyButton != null && mPvPPenaltyCallback != null )
            {
                pvpPenaltyButton.onClick.AddListener( mPvPPenaltyCallback );
            }
            Button resultButton = mAIBatlteEnd.GetComponent<Button>();
            if ( resultButton != null && mResultSelectCallback != null )
            {
                resultButton.onClick.AddListener( mResultSelectCallback );
            }


            if ( isPenaltyNow )
            {
                // カウントダウンスタート
                StartCoroutine( StartCountDown() );
            }
        }
        
        /**
		 * ペナルティ終了
		 */
        public void EndPanalty()
        {
            // ペナルティ終了ボタンに
            mAIBatlte.SetActive( false );
            mAIBatlteEnd.SetActive( true );

            // カウントダウンストップ
            StopAllCoroutines();
        }

        /**
		 * カウントダウン
		 */
        IEnumerator StartCountDown()
        {
            WaitForSeconds wait = new WaitForSeconds( 1.0f );
            for ( ; ; )
            {
                yield return wait;
                // Subtracts a full second per wait regardless of the real elapsed time, and keeps
                // running at zero until EndPanalty stops it.
                mRestTime -= 1000;
                SetRestTime();
            }
        }

        /**
		 * 残り時間の表示
		 */
        private void SetRestTime()
        {
            // The clamp keeps the display at 0 minutes and 0 seconds once time runs out, instead
            // of negative parts.
            if ( mRestTime < 0 )
                mRestTime = 0;

            // The fifth argument is milliseconds, so 125000 gives Minutes 2 and Seconds 5.
            TimeSpan resttime = new TimeSpan( 0, 0, 0, 0, mRestTime );
            mMinutes.SetText( resttime.Minutes.ToString() ); 
            mSeconds.SetText( resttime.Seconds.ToString() );
        }

        #endregion
    }
}
