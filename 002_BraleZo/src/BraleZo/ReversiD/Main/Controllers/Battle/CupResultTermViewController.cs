/*
 * Shows the cup screen for the RESULT term. Its appear sequence adds one step between loading the
 * cup bundle and building the views: if the cup carries result messages, it shows them and waits
 * until they are closed. Afterwards it refreshes the battle area model, unlocks the scene and adds
 * a CupResultTermView with detail and top-100 ranking callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Battle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
		public class CupResultTermViewController : AbstractCupTermViewController
		{
				/// <summary>
				/// Makes only the first AddCupTermView call play the opening animation.
				/// </summary>
				private bool	mStarted;

				public CupResultTermViewController(DisplayObjectContainer container, CupInfoModel cupInfo)
						: base(container, BattleScheduleTerm.RESULT, cupInfo)
				{}

				////////////////////////////////////////////////////////////////////////////////
				// Override

				public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
				{
						base.Appear(animated, destinationContent, navigationOptions);
						
						StartAppearTask();
				}

				public override void Disappear(bool animated)
				{
						base.Disappear(animated);
				}

				public override void Destroy()
				{
						base.Destroy();
				}

				protected void StartAppearTask()
				{
						MainScene.Instance.Lock ();
						// The steps run in order, so the views are built only after any result
						// messages have been closed.
						mAppearTask = Routine.Serial(
								LoadSwfBundles(LinkageSWF.CUP),
								PresentCupResultDisplayIfExists(),
								Routine.Func(() => {
										UpdateBattleAreaModel();
										MainScene.Instance.Unlock();
										AddViews();
								})
						);
						UnityUtils.StartCoroutine(mAppearTask);
				}

				////////////////////////////////////////////////////////////////////////////////
				// Protected

				protected override void AddViews()
				{
						base.AddViews();
						AddCupTermView();
				}

				protected override void RemoveViews()
				{
						base.RemoveViews();
				}

				private void AddCupTermView()
				{
						var rect		= GetContentRect();
						var titleId		= BattleAreaHelper.GetProgressCupTitleId(mCupInfo.BattleArea);
						mCupTermView_mc = new CupResultTermView(rect, titleId, mCupInfo);
						mCupTermView_mc.SetDetailCallback(() => {
								PresentDetailWebViewController();
						});
						mCupTermView_mc.SetTop100Callback(() => {
								PushRankingViewController();
						});
						mView_mc.addChild(mCupTermView_mc);

						mCupTermView_mc.StartAnimation(!mStarted);
						mStarted = true;
				}

				private IEnumerator PresentCupResultDisplayIfExists()
				{
						ResultMessageListModel messageList = mCupInfo.ResultMessageList;
						// A null or empty message list skips the display and lets the sequence
						// continue at once.
						if (messageList == null || messageList.IsEmptyMessage)
						{
								yield break;
						}
						
						bool wating = true;
						// The close callback clears the stored messages so they are not shown
						// again on the next appear. It also locks the scene again, keeping it
						// locked until the final step calls Unlock.
						ResultMessagesViewController.Create(messageList, (toContent) => {
								// メッセージ表示最後に情報を削除する
								mCupInfo.ClearResultMessageList();
								
								// 再度ロックする
								MainScene.Instance.Lock ();
								
								// 待機終了
								wating = false;
						});
						
						// Polls once per frame until the close callback sets wating to false.
						while (wating)
						{
								yield return null;
						}
				}
		}
}
