/*
 * Runs the two-step confirmation for quest recovery. The first dialog asks whether to resume;
 * answering no opens a second dialog asking whether to discard the saved battle, and declining
 * that returns to the first. The callbacks and flags are static and shared across calls. Release
 * makes the choice final and removes the back-key handler before either callback runs.
 */
using UnityEngine;
using System.Collections;
using System;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Alerts;

namespace BraleZo.ReversiD.Models
{
    public static class ConfirmRecoveryBattle
    {
        /// <summary>
        /// Selects which dialog opens: false for the resume question, true for the discard
        /// question.
        /// </summary>
        static bool _reconfirm;

        /// <summary>
        /// Set by Release and never cleared in this class, so once set, later OpenConfirmDialog
        /// calls and back-key presses do nothing.
        /// </summary>
        static bool _determined;

        /// <summary>
        /// True while WatchAlertStatus waits for the current alert to close, so repeated back
        /// presses start only one watcher.
        /// </summary>
        static bool _isClosing;

        static Action _recovery;
        
        static Action _cancel;

        public static void CreateDialog( Action recovery , Action cancel )
        {
            _recovery = recovery;
            _cancel = cancel;

            //戻るボタンハンドリング
            EnabledBackHardKey( true );
            OpenConfirmDialog();
        }

        public static void OpenConfirmDialog()
        {
            if ( _determined )
                return;

            if ( !_reconfirm )
            {
                MainBattleBridge.CreateCommonDialog(
                    message: AlertDefinition.Message.RECOVERY_QUEST.EnumToMessage() ,
                    pListener: ( o2 , i2 ) =>
                    {
                        // いいえ
                        if ( i2 == MainBattleBridge.NEGATIVE_INDEX )
                        {
                            _reconfirm = true;

                             OpenConfirmDialog();
                        }
                        // はい
                        else if ( i2 == MainBattleBridge.POSITIVE_INDEX )
                        {
                            Release();
                            _recovery();
                        }
                    },
                    defaultLabel: AlertDefinition.Label.YES.EnumToLabel() ,
                    optionLabel:  AlertDefinition.Label.NO.EnumToLabel()
                );
            }
            else
            {
                MainBattleBridge.CreateCommonDialog(
                    message: AlertDefinition.Message.CONFIRM_DISPOSE_QUEST.EnumToMessage() ,
                    pListener: ( o2 , i2 ) =>
                    {
                        // はい
                        if ( i2 == MainBattleBridge.POSITIVE_INDEX )
                        {
                            Release();
                            _cancel();
                        }
                        // いいえ
                        else
                        {
                            _reconfirm = false;

                            OpenConfirmDialog();
                        }
                    },
                    defaultLabel: AlertDefinition.Label.DISCARD_SNAPSHOOT.EnumToLabel() ,
                    optionLabel: AlertDefinition.Label.CANCEL.EnumToLabel()
                );
            }
        }

        static void EnabledBackHardKey( bool enabled )
        {
            if ( HardKeyInputService.Instance == null )
                return;

            if ( enabled )
            {
                HardKeyInputService.Instance.RegisterBackEvent( OnBackHardKeyEvent );
            }
            else
            {
                HardKeyInputService.Instance.UnregisterBackEvent( OnBackHardKeyEvent );
            }
        }

        /// <summary>
        /// Waits one frame at a time until no alert is active, then flips _reconfirm and opens the
        /// other dialog. The back key therefore switches between the resume and discard questions.
        /// </summary>
        static IEnumerator WatchAlertStatus()
        {
            _isClosing = true;
            while ( Alert.IsActive )
            {
                yield return null;
            }
            _isClosing = false;
            _reconfirm = !_reconfirm;
            OpenConfirmDialog();
        }

        static void OnBackHardKeyEvent( object sender , HardKeyBackEventArgs args )
        {
            if ( _determined || _isClosing )
                return;

            UnityUtils.StartCoroutine(WatchAlertStatus);            
        }

        public static void Release()
        {
            _determined = true;
            HardKeyInputService.Instance.UnregisterBackEvent( OnBackHardKeyEvent );
        }
    }
}
