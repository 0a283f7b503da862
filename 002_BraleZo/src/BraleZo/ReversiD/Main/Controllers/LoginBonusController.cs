/*
 * Runs the login bonus flow. It decides from the stored next-check time whether to ask the server,
 * merges the response into the user, and, if new bonuses exist, shows one modal per bonus in turn
 * before calling the completion callback. Check stores that callback, and Complete invokes and
 * clears it. CreateTask queues display tasks in a fixed order (daily, timely, seven-day, then each
 * special) with a CompleteTask last, and DoTask runs them as a coroutine. Each view task waits for
 * its view and reward alerts to be dismissed. CheckLoginBonusDate sets the next check at the next
 * local 00:00, 06:00, 12:00 or 18:00 boundary.
 */
namespace BraleZo.ReversiD.Main.Controllers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using pumpkin.display;
    using BraleZo.ReversiD.Alerts;
    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.Caches;
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Main.Helpers;
    using BraleZo.ReversiD.Main.Models;
    using BraleZo.ReversiD.Main.Views;
    using BraleZo.ReversiD.Models;
    using BraleZo.ReversiD.Prefs;
    using BraleZo.ReversiD.Services;
    using BraleZo.ReversiD.Utils;
    using BraleZo.ReversiD.Views;

    public class LoginBonusController : AppViewController
    {
        private Action mCompleteCallback = null;
        private ImmutableLoginBonusModel mNormalLoginBonus = null;
        private int mSpecialBonusIndex = 0;

		/// <summary>
		/// Filled by CreateTask and handed to the coroutine by DoTask; cleared and set to null in
		/// Destroy.
		/// </summary>
		private List<ITask> TaskList = new List<ITask>();
		
		public LoginBonusController(DisplayObjectContainer container)
			: base(container){ }

		/// <summary>
		/// Static, so it is shared by all instances. Both this controller and LoginBonusViewTask
		/// set and clear it while bonus modals are shown.
		/// </summary>
		public static bool IsActive
		{
			get; internal set;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			// Clearing the callback first means a later Complete will not invoke it once the
			// controller is destroyed.
			mCompleteCallback = null;
			UnloadSwfBundles();
			IsActive = false;
			TaskList.Clear();
			TaskList = null;
			base.Destroy();
		}

		/// <summary>
		/// ログインボーナスチェック
		/// </summary>
		/// <param name="completeCallback"></param>
		public void Check(Action completeCallback)
		{
			mCompleteCallback = completeCallback;
			// Required is true once the stored next-check time is at or before the current time.
			if (Required)
			{
				RetreiveLoginBonus();
			}
			else
			{
				Complete();
			}
		}
		#region ボーナスAPI取得・マージ

		/// <summary>
		/// ログインボーナス日付チェック
		/// </summary>
		/// <returns></returns>
		private bool Required
		{
			get { return CheckLoginBonusDate.ReqruiredAccess(); }
		}

		private void RetreiveLoginBonus()
		{
			// The scene is locked for the request. When new bonuses exist, it is next unlocked by
			// the first view task.
			MainScene.Instance.Lock(true);
			LoginBonusAPI api = new LoginBonusAPI(UserManager.Instance.Session);
			api.RegisterCallback(
				(sender, loginBonus) => {
					APICacheTable.Unset("GACHA_LIST");
					UserManager.Instance.MergeLoginBonus(loginBonus);

					mNormalLoginBonus = loginBonus;
					// A null response, or one without new bonuses, goes straight to Complete
					// without loading any views.
					if (mNormalLoginBonus != null && mNormalLoginBonus.ExistNewLoginBonus()){
                        StartLoginBonusDisplayTask();
					}
					else {
						Complete();
					}

					// The next-check time only advances on a successful response. After an error
					// it stays unchanged, so the next Check asks the server again.
					SetNextCheckTime();
				},
				(sender, apiError) => {
					// Errors are only logged; the flow still completes and the caller's callback
					// runs.
					Debug.LogError(apiError);
					Complete();
				}
			);
			api.Send();
		}
	
		#endregion

		#region ログイン表示

		/// <summary>
		/// ログインボーナス画面展開処理
		/// </summary>
		private void StartLoginBonusDisplayTask()
		{
			IsActive = true;
			MainScene.Instance.Lock(true);
			// The first callback is empty. Tasks are built and started only in the second
			// callback, after the SWF bundles are loaded.
			LoadSwfBundles(() => {

			}, () => {
				CreateTask();
				DoTask();
			}, LinkageSWF.LOGIN_BONUS);
		}

        /// <summary>
        /// コルーチン作成
        /// </summary>
        private void DoTask()
        {
            // The tasks' enumerators are handed to Routine.Serial in list order, so the
            // CompleteTask added last comes after every view task.
            UnityUtils.StartCoroutine(
                Routine.Serial(TaskList.Select(task => task.Execute()))
            );
        }

		/// <summary>
		/// 完了
		/// </summary>
		private void Complete()
		{
			// The callback runs at most once per Check, because it is cleared right after being
			// invoked.
			IsActive = false;

			if (mCompleteCallback != null)
			{
				mCompleteCallback();
				mCompleteCallback = null;
			}
		}
		#endregion

		#region ボーナス取得日時更新

		private void SetNextCheckTime()
		{
			// Stored as a UTC Unix time that ReqruiredAccess later converts back to local time.
			UserPrefs.LoginBonusNextCheckTime = CheckLoginBonusDate.GetNextCheckDate();
		}
		#endregion

		#region コルーチン作成

		private void CreateTask()
        {
            // デイリー専用の表示タスク
            if (mNormalLoginBonus.ExistDayilyLoginBonusModel)
            {
                // The daily task also carries the continuous model, so a continuous-login reward,
                // if present, is shown right after the daily reward.
                TaskList.Add(new LoginBonusViewTask(new DailyLoginBonusView(mNormalLoginBonus.DayilyLoginBonusModel, mNormalLoginBonus.ContinuousLoginBonusModel), mNormalLoginBonus.DayilyLoginBonusModel, mNormalLoginBonus.ContinuousLoginBonusModel));
            }
            // タイムリー専用の表示タスク
            if (mNormalLoginBonus.ExistTimelyLoginBonusModel)
            {
                TaskList.Add(new LoginBonusViewTask(new TimelyLoginBonusView(mNormalLoginBonus.TimelyLoginBonus), mNormalLoginBonus.TimelyLoginBonus.TargetLoginBonusModel));
            }
            // 7点盛りの表示タスク
            if (mNormalLoginBonus.ExistSevenDaysLoginBonusModel)
            {
                TaskList.Add(new LoginBonusViewTask(new SevenDaysLoginBonusView(mNormalLoginBonus.SevenDaysLoginBonusModel), mNormalLoginBonus.SevenDaysLoginBonusModel));
            }
            // スペシャル専用の表示タスク (画面を開きっぱなしだと複数存在する可能性があるため)
            if (mNormalLoginBonus.ExistNewSpecialLoginBonus)
            {
                // Only specials that have a reward get a task, and each such special gets its own
                // modal.
                mNormalLoginBonus.Specials.FindAll(x => x.DistReward != null).ForEach(x =>
                {
                    TaskList.Add(new LoginBonusViewTask(new SpecialLoginBonusView(x), x));
                });
            }
            // 完了
            TaskList.Add(new CompleteTask(Complete));
        }
		#endregion
	}

	#region コルーチンクラス

	internal class LoginBonusViewTask : ITask
	{
		private ILoginBonusView LoginBonusView;
		private ImmutableLoginBonusBaseModel BonusModel;
		private ImmutableContinuouslyLoginBonusModel ContinuousModel;
        /// <summary>
        /// One flag serves up to three waits in turn (view, bonus reward, continuous reward), and
        /// it is reset to true after each wait ends.
        /// </summary>
        private bool Waiting = true;

		public LoginBonusViewTask(ILoginBonusView loginBonusView, ImmutableLoginBonusBaseModel bonusModel)
		{
			LoginBonusView = loginBonusView;
			BonusModel = bonusModel;
		}

		public LoginBonusViewTask(ILoginBonusView loginBonusView, ImmutableLoginBonusBaseModel bonusModel, ImmutableContinuouslyLoginBonusModel continuousModel)
		{
			LoginBonusView = loginBonusView;
			BonusModel = bonusModel;
            ContinuousModel = continuousModel;
        }

		public IEnumerator Execute()
		{
			// 表示追加
			CameraHelper.ModalLayer.addChild(LoginBonusView as AppDisplayObjectContainer);

			// Releases the scene lock taken by the controller, so the modal can receive input.
			MainScene.Instance.Unlock();

			HardKeyInputService.Instance.RegisterBackEvent(OnHardKeyBackButton);
			LoginBonusController.IsActive = true;
			LoginBonusView.Build();
			LoginBonusView.Show(() => {
                Waiting = false;
            });
            // Waits frame by frame until the view's Show callback clears the flag.
            while (Waiting){
                yield return null;
            }
            Waiting = true;
			CameraHelper.ModalLayer.removeChild(LoginBonusView as AppDisplayObjectContainer);
            LoginBonusController.IsActive = false;
            // After the view is removed, the bonus reward alert is shown, and the coroutine waits
            // for its dismissal.
            ShowReward(BonusModel.Title, BonusModel.DistReward);
            while (Waiting){
                yield return null;
            }
            Waiting = true;
            // The continuous reward is shown only when a continuous model exists and it has a
            // reward.
            if (ContinuousModel != null && ContinuousModel.DistReward != null){
                ShowReward(ContinuousModel.Title, ContinuousModel.DistReward);
                while (Waiting){
                    yield return null;
                }
            }
			Destroy();
        }

		private void ShowReward(string title, ImmutableRewardModel rewards)
		{
			LoginBonusController.IsActive = false;
            RewardAlert alert = new RewardAlert(
                title, rewards, (sender, index) => {
									// 取得モーダルに戻ってくる
                    Waiting = false;
                }
            );
            alert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
        }

		private void OnHardKeyBackButton(object sender, HardKeyBackEventArgs args)
		{
			// Setting Waiting to true, rather than false, means a back press does not end any of
			// the waits in Execute.
			Waiting = true;
		}

		private void Destroy()
		{
			if (LoginBonusView != null){
				LoginBonusView = null;
			}
			if (BonusModel != null){
				BonusModel = null;
			}
			 if (ContinuousModel != null){
                ContinuousModel = null;
            }

			// The back-key handler is unregistered only here, at the end of Execute.
			HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackButton);
		}
	}

	internal class CompleteTask : ITask
	{
		private Action CallBack;

		public CompleteTask(Action callBack)
		{
			CallBack = callBack;
		}

		public IEnumerator Execute()
		{
			// The callback is wrapped in an enumerator by Routine2.Func, and the reference is
			// dropped after the callback runs.
			return Routine2.Func(() =>
			{
				CallBack();

				Destroy();
			});
		}

		public void Destroy()
		{
			CallBack = null;
		}
	}
	#endregion

	#region ログインボーナス日付チェック機能

	public static class CheckLoginBonusDate
	{
		#region プロパティ

		/// <summary>
		/// 現在時刻
		/// </summary>
        private static DateTime Now
        {
            get
            {
                // Converts the API clock's Unix time to local time, so every boundary comparison
                // in this class uses local wall-clock time.
                return DateTimeUtils.FromUnixTime(APIClock.Instance.Now).ToLocalTime();
            }
        }

		/// <summary>
		/// 日の境目の時刻
		/// </summary>
		private static DateTime Midnight;
		private static DateTime Morning;
		private static DateTime Noon;
		private static DateTime Night;

		/// <summary>
		/// 範囲時刻
		/// </summary>
		private static List<DateTime> DateList;
		#endregion

		/// <summary>
		/// The day's boundaries, on the epoch date as GetNextCheckDate compares them: midnight, morning,
		/// noon and night (00:00, 06:00, 12:00, 18:00), in ascending order.
		/// </summary>
		static CheckLoginBonusDate()
		{
			var epoch = DateTimeUtils.UnixEpoch;
			Midnight = new DateTime(epoch.Year, epoch.Month, epoch.Day, 0, 0, 0);
			Morning = Midnight.AddHours(6);
			Noon = Midnight.AddHours(12);
			Night = Midnight.AddHours(18);
			DateList = new List<DateTime> { Midnight, Morning, Noon, Night };
		}

		/// <summary>
		/// ログインボーナス日付自動リセット
		/// </summary>
		/// <returns></returns>
		public static double GetNextCheckDate()
		{
			// Moves the current local time of day onto the epoch date so it can be compared with
			// DateList. For example, 14:30 becomes 14:30 on the epoch date. The first boundary
			// later than that is 18:00, so the result is today at 18:00.
			var targetDate = new DateTime(
				DateTimeUtils.UnixEpoch.Year,
				DateTimeUtils.UnixEpoch.Month,
				DateTimeUtils.UnixEpoch.Day,
				Now.Hour,
				Now.Minute,
				Now.Second
			);

			// The comparison is strict, so at exactly 06:00:00 the next boundary is 12:00. After
			// 18:00 no boundary is later, and FirstOrDefault yields DateTime.MinValue.
			var nextDate = DateList.FirstOrDefault(x => targetDate < x);

			DateTime date;

			// MinValue serves as the "none found" marker; no entry of DateList equals it, since
			// all of them fall on the epoch date.
			if (nextDate != DateTime.MinValue)
			{
				date = new DateTime(
					Now.Year,
					Now.Month,
					Now.Day,
					nextDate.Hour,
					nextDate.Minute,
					nextDate.Second
				);
			}
			else
			{
				// With no later boundary today, the next check is tomorrow at the first boundary.
				// For example, 19:00 gives tomorrow at 00:00.
				date = new DateTime(
					Now.Year,
					Now.Month,
					Now.Day,
					DateList[0].Hour,
					DateList[0].Minute,
					DateList[0].Second
				).AddDays(1.0);
			}

			return DateTimeUtils.ToUtcUnixTime(date);
		}

		public static bool ReqruiredAccess()
		{
			// クライアント時刻に変換
			var date = DateTimeUtils.FromUnixTime(UserPrefs.LoginBonusNextCheckTime).ToLocalTime();

            // Returns true once the stored next-check moment has been reached or passed.
            return date <= Now;
		}
	}
	#endregion
}
