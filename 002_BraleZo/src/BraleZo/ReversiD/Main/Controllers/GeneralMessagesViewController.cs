/*
 * Shows operator notices in a modal. Create merges the list into the user data; on a null or empty
 * list it calls back with Content.UNKNOWN and returns null. Otherwise it builds a controller on
 * the modal layer whose wrapped callback forwards the result and then destroys the controller.
 * Appear runs one serial coroutine: an optional cup-result display, then each notice as an alert
 * one at a time, then Complete, which fires the callback at most once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers
{
	/// <summary>
	/// 運営からのお知らせです。
	/// </summary>
	public class GeneralMessagesViewController : AppViewController
	{
        /// <summary>
        /// Source of both stages: CupTitleId selects the cup-result display, and the indexed
        /// messages become alerts.
        /// </summary>
        private GeneralMessageListModel mMessageList;
        /// <summary>
        /// Set only by the four-argument constructor; when null, the cup-result stage is skipped.
        /// </summary>
        private ImmutableBattleAreaModel mCupBattleArea;

        /// <summary>
        /// Cleared by Complete after its first call, so the caller is notified at most once.
        /// </summary>
        private Action<Content> mCompleteCallback;

        // 背景1
        private BackgroundView mBg_mc;

		#region -xxxxxxxxxxxxxxxxxxxxxxxx ライフサイクル
		
		private GeneralMessagesViewController (DisplayObjectContainer container, GeneralMessageListModel messageList,
                                            Action<Content> completeCallback) : base (container)
		{
            mMessageList = messageList;
            mCompleteCallback = completeCallback;
			return;
		}

        private GeneralMessagesViewController(DisplayObjectContainer container, GeneralMessageListModel messageList,
                                                ImmutableBattleAreaModel cupBattle, Action<Content> completeCallback) :
            this(container, messageList, completeCallback)
        {
            mCupBattleArea = cupBattle;
        }

        /// <summary>
        /// `messageList`に`model.CupTitleId`が設定されていたら、カップ戦終了と同じ表示を行います
        /// </summary>
        public static GeneralMessagesViewController Create(GeneralMessageListModel messageList, ImmutableBattleAreaModel cupArea, Action<Content> callback)
        {
			// 運営からのお知らせでマージ処理する
			UserManager.Instance.MergeGeneralMessageList(messageList);

            // When this returns null the caller gets only the UNKNOWN callback, so it must not use
            // the returned controller.
            if (messageList == null || messageList.MessageCount == 0)
            {
				// 空白の場合、お知らせを表示させない
                if (callback != null)
                {
                    callback(Content.UNKNOWN);
                }
                Debug.LogWarning("`messageList`は空です");
                return null;
            }

            // Declared before assignment so the completion lambda can capture it and destroy the
            // controller after forwarding the result.
            GeneralMessagesViewController controller = null;
            controller = new GeneralMessagesViewController(CameraHelper.ModalLayer, messageList, cupArea, (toContent) => {
                if (callback != null)
                {
                    callback(toContent);
                }

                controller.Destroy();
                controller = null;
            });
            controller.Appear(true);

            return controller;
        }

		public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);

            // With no messages, Complete reports UNKNOWN without adding a background or starting
            // any stage.
            if (mMessageList == null || mMessageList.MessageCount == 0)
            {
                // 空白の場合、お知らせを表示させない
                Complete();
                return;
            }

            StartAppearTask();
		}
		
		public override void Disappear (bool animated)
		{
			base.Disappear (animated);
        }

        public override void Destroy()
        {
            base.Destroy();

            return;
        }

        private void StartAppearTask()
        {
			RemoveBackground();

            MainScene.Instance.Unlock();

            // The background is added before the stages start, so the cup display and the alerts
            // added later to mView_mc sit above it.
            AddBackground();

            // 演出開始
            this.mAppearTask = Routine.Serial(
                CheckResultCupTitleId(),    // カップ戦終了演出
                CheckMessages(),            // 運営からのお知らせ表示
                Routine.Func(() => {
                    Complete();
                })
            );
            // Each stage finishes only when its display is closed, so the notices never overlap
            // the cup result or each other.
            UnityUtils.StartCoroutine(this.mAppearTask);
        }

        private IEnumerator CheckResultCupTitleId()
        {
            // The cup result is shown only when there is both a battle area and a CupTitleId other
            // than NONE.
            if (mCupBattleArea == null)
            {
                yield break;
            }

            var cupTitleId = mMessageList.CupTitleId;
            if (cupTitleId == CupTitleId.NONE)
            {
                yield break;
            }

            bool waiting = true;
            // Declared as null first so the close callback can destroy and remove this same
            // display.
            CupResultDisplay result_mc = null;
            result_mc = new CupResultDisplay(cupTitleId, mCupBattleArea.Ranking, mCupBattleArea.Point, 
                                                () => {
                result_mc.Destroy();
                this.mView_mc.removeChild(result_mc);
                result_mc = null;
                waiting = false;
            });
            this.mView_mc.addChild(result_mc);
            result_mc.Show();

            // Holds the serial task here until the cup display's close callback clears waiting.
            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// お知らせを順番に表示する
        /// </summary>
        private IEnumerator CheckMessages()
        {
            int index = 0;
            int total = mMessageList.MessageCount;
            // total is read once before the loop. With 3 messages, alerts for indices 0, 1 and 2
            // appear in turn, each one after the previous alert is closed.
            while (index < total)
            {
                bool waiting = true;

                var message = mMessageList[index];
                Alert.Create(mView_mc, 
                             message.Title, message.Text, 
                             (sender, i) => 
                    {
                        waiting = false;
                    }, "閉じる", "sfx_sys005");

                while (waiting)
                {
                    yield return null;
                }

                index++;
            }
        }

        /// <summary>
        /// `toContent`がUNKNOWNの場合は、現コンテンツの破棄を行わない
        /// </summary>
        private void Complete(Content toContent = Content.UNKNOWN)
        {
            // Nulling the callback makes later calls no-ops, for example a second Complete after
            // Appear's empty-list path.
            if (mCompleteCallback != null)
            {
                mCompleteCallback(toContent);
                mCompleteCallback = null;
            }
        }

        private void AddBackground()
        {
            // Removing first keeps a single background, even though StartAppearTask also clears
            // it.
            RemoveBackground();

            mBg_mc = new BackgroundView(0f, true);
            mView_mc.addChild(mBg_mc);
        }

        private void RemoveBackground()
        {
            if (mBg_mc != null)
            {
                mBg_mc.Destroy();
                mView_mc.removeChild(mBg_mc);
                mBg_mc = null;
            }
        }
		#endregion
	}
}
