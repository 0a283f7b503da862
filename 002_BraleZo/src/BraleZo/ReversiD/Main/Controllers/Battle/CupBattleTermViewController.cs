/*
 * Drives the cup screen during the BATTLE and TRUCE terms. On Appear it locks the scene, loads the
 * cup bundle, refreshes the battle area model, unlocks, and builds a CupBattleTermView with deck,
 * start, detail and ranking callbacks. Pressing start runs CheckCanPlayBattle, which stops at the
 * first failing check with an alert: no current schedule, today's limit reached, a truce with a
 * following battle, any term other than BATTLE, then stamina. Passing all of them starts PvP
 * readiness. While readiness runs, the controller listens for the incomplete-deck event so it can
 * reopen deck editing, and that handler is removed on Disappear and Destroy.
 */
using UnityEngine;
using System;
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
		public class CupBattleTermViewController : AbstractCupTermViewController
		{
				/// <summary>
				/// False until the cup view has been added once; it makes only the first
				/// AddCupTermView call play the opening animation.
				/// </summary>
				private bool	mStarted;

				public CupBattleTermViewController(DisplayObjectContainer container, CupInfoModel cupInfo)
						: base(container, BattleScheduleTerm.BATTLE, cupInfo)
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
						UnregisterPvpReadyEvents();
						base.Disappear(animated);
				}

				public override void Destroy()
				{
						UnregisterPvpReadyEvents();
						base.Destroy();
				}

				protected void StartAppearTask()
				{
						// The lock is held while the bundle loads and is released in the final
						// step, just before the views are built.
						MainScene.Instance.Lock ();
						mAppearTask = Routine.Serial(
								LoadSwfBundles(LinkageSWF.CUP),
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
						mCupTermView_mc = new CupBattleTermView(rect, titleId, mCupInfo);
						
						// The battle-count balloon is shown only for count-limited cups, and only
						// while a current schedule exists.
						if (mCupInfo.IsCountLimited)
						{
							int viaDays = mCupInfo.BattleArea.ScheduleList.GetViaDaysFromFirstBattleTerm(APIClock.Instance.Now);
							int todayLimitCount = mCupInfo.GetTodayBattleRestCount();
							var schedule = BattleAreaHelper.GetScheduleNow(mCupInfo.BattleArea);
							if (schedule != null)
							{
								mCupTermView_mc.ShowBattleCountBaloon(viaDays, todayLimitCount, schedule.Term);
							}
						}
						
						mCupTermView_mc.SetDeckCallback(() => {
								PresentModalEditDeckView();
						});
						mCupTermView_mc.SetStartBattleCallback(() => {
								CheckCanPlayBattle();
						});
						mCupTermView_mc.SetDetailCallback(() => {
								PresentDetailWebViewController();
						});
						mCupTermView_mc.SetTop100Callback(() => {
								PushRankingViewController();
						});
						mView_mc.addChild(mCupTermView_mc);

						// StartAnimation receives true on the first build and false on later
						// rebuilds, such as the AddViews that follows closing the deck editor.
						mCupTermView_mc.StartAnimation(!mStarted);
						mStarted = true;
				}

				private void CheckCanPlayBattle()
				{
						// チェックその0:開催期間かどうか？
						ImmutableBattleScheduleModel currentSchedule = BattleAreaHelper.GetScheduleNow(mCupInfo.BattleArea);
						// No schedule covers the current time, so the event is treated as inactive
						// and nothing further is checked.
						if (currentSchedule == null)
						{
								AlertsFactory.CreateDeactiveEvent(CameraHelper.AlertLayer, mCupInfo.BattleArea.Name, null);
								return;
						}

						// チェックその1。現在回数上限に達している状態
						if (mCupInfo.IsReachTodayBattleLimitCount() == true)
						{
								var nextDayFirstBattleTerm = BattleAreaHelper.GetNextDayFirstBattleTermSchedule(mCupInfo.BattleArea);
								// With no battle term on a later day, the alert points to the
								// start of the RESULT term instead of the next day's first battle.
								if (nextDayFirstBattleTerm == null)
								{
										var resultTerm = BattleAreaHelper.GetTargetTermSchedule(mCupInfo.BattleArea, BattleScheduleTerm.RESULT);
										string availableTime = DateTimeUtils.Format24LongFromUnixTime(resultTerm.FromTime);
										AlertsFactory.CreateNoBattleAvailableTerm(CameraHelper.AlertLayer, mCupInfo.BattleArea.Name, availableTime, null);
								}
								else
								{
										int viaDays = mCupInfo.BattleArea.ScheduleList.GetViaDaysFromFirstBattleTerm(APIClock.Instance.Now);
										string availableTime = DateTimeUtils.Format24LongFromUnixTime(nextDayFirstBattleTerm.FromTime);
										AlertsFactory.CreateTodayBattleLimitTerm(CameraHelper.AlertLayer, mCupInfo.BattleArea.Name, viaDays, availableTime, null);
								}
								return;
						}
						
						// チェックその2。バトル期間外かどうか？
						if (currentSchedule.Term == BattleScheduleTerm.TRUCE)
						{
								var nextBattleStart = BattleAreaHelper.GetNextBattleSchedule(mCupInfo.BattleArea, currentSchedule);
								if (nextBattleStart != null)
								{
										string availableTime = DateTimeUtils.Format24LongFromUnixTime(nextBattleStart.FromTime);
										AlertsFactory.CreateBattleScheduleTermTrunc(CameraHelper.AlertLayer, mCupInfo.BattleArea.Name, availableTime, null);
										return;
								}
						}
						if (currentSchedule.Term != BattleScheduleTerm.BATTLE)
						{
								// The time shown is the current term's ToTime minus 1000, not
								// ToTime itself.
								string availableTime = DateTimeUtils.Format24LongFromUnixTime(currentSchedule.ToTime - 1000);
								AlertsFactory.CreateOutOfBattleScheduleTerm(CameraHelper.AlertLayer, mCupInfo.BattleArea.Name,
																						currentSchedule.Term, availableTime, null);
								return;
						}
						
						// チェックその3。バトルをするだけのスタミナがあるか？
						int staminaNow = BattleAreaHelper.GetBattleStaminaNow(mCupInfo.BattleArea);
						// This overload takes the current stamina and reports a reason through the
						// callback, so the start path continues only inside that callback.
						CheckCanPlayBattle(staminaNow, (newReason) => {
								if (newReason == BattleDisableReason.NO_ERROR)
								{
										// 対戦可能状態にする
										StartReady();
								}
								else
								{
										// 対戦不能なので、接続を行い、結果を持ち帰る
										ConnectPvP();
								}
						});
				}

				private void StartReady()
				{
						// Handlers are attached before readiness starts, so an incomplete-deck
						// event raised during readiness reaches this controller.
						RegisterPvPReadyEvents();
						PvPReadyHelper.StartCup(new CupReadyInfoModel(mCupInfo.BattleArea));
				}

				private void RegisterPvPReadyEvents()
				{
						if (MainScene.Instance.PvPReadyNavigation == null)
						{
								return;
						}
						// Removing the handler first keeps it from being attached twice when
						// StartReady runs more than once.
						UnregisterPvpReadyEvents();
						
						MainScene.Instance.PvPReadyNavigation.EditIncompleteDeckEvent	+= OnPvPReadyStartEditDeckEvent;
				}

				private void UnregisterPvpReadyEvents()
				{
						if (MainScene.Instance.PvPReadyNavigation == null)
						{
								return;
						}
						
				MainScene.Instance.PvPReadyNavigation.EditIncompleteDeckEvent	-= OnPvPReadyStartEditDeckEvent;
			}

			private void OnPvPReadyStartEditDeckEvent(object sender, PvPReadyEditIncmpleteDeckEvent args)
			{
					// The handler detaches itself before opening the deck editor, which opens the
					// deck number carried by the event.
					UnregisterPvpReadyEvents();
					PresentModalEditDeckView(args.DeckNo);
			}
		}
}
