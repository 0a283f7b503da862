/*
 * Sends cached serial codes to the server in two phases, first typed-in codes and then
 * friend-invite codes. Codes are sent one at a time, and when both phases finish the controller
 * sets Completed and fires its callback once. Each phase loads its cache into mSerialCodes, sends
 * the first code and waits until the list is empty. A request locks the scene. Success merges the
 * rewards, clears the code from the cache and shows an alert; failure clears it only for
 * invalid-code statuses and shows an error alert. Closing either alert relocks the scene, drops
 * the head of the list and sends the next code, if any.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Controllers
{
	/// <summary>
	/// シリアルコードの配信を処理するクラスです。
	/// </summary>
	public class SerialCodeIncentiveController : AppViewController
	{
        private Action mCompleteCallback;
        /// <summary>
        /// Shared list for the current phase. Index 0 is the code in flight, and the list is
        /// replaced when the next phase loads.
        /// </summary>
        private List<string> mSerialCodes;

        /// <summary>
        /// Set by Complete just before the callback fires.
        /// </summary>
        public bool Completed { get; private set; }

        public SerialCodeIncentiveController (DisplayObjectContainer container, Action completeCallback)
            : base (container)
        {
            mCompleteCallback = completeCallback;
        }

		public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);

            Check();
		}

        public override void Disappear (bool animated)
		{
			base.Disappear (animated);
		}

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// シリアルコードの送信処理を開始する
        /// シリアルコードが設定されなければすぐ終了する
        /// </summary>
        private void Check()
        {
            this.mAppearTask = Routine.Serial(
                    CheckInputSerialCodes(),
                    CheckFriendCampaign(),
                    Routine.Func( () => {
                        Complete();
                }));
            UnityUtils.StartCoroutine(this.mAppearTask);
        }

        /// <summary>
        /// カードクラスから渡されたシリアルコードを処理する
        /// </summary>
        private IEnumerator CheckInputSerialCodes()
        {
			mSerialCodes = SerialCodeHelper.GetCachedSerialCodes(SerialCodeType.INPUT_SERIALCODE);

			// A null or empty cache ends this phase without sending anything.
			if (IsEmpty) 
			{
				yield break;
			}

			SendInputSerialCode();

			// The alert-close handlers remove one code each, so this loop ends after the last
			// alert is closed.
			while (!IsEmpty) 
			{
				yield return null;
			}
        }

        /// <summary>
        /// 友達招待クラスから渡されたシリアルコードを処理する
        /// </summary>
        private IEnumerator CheckFriendCampaign()
        {
            mSerialCodes = SerialCodeHelper.GetCachedSerialCodes(SerialCodeType.FRIEND_CAMPAIGN);

            if (IsEmpty)
            {
                yield break;
            }

            SendFriendCampaignSerialCode();

            while (!IsEmpty)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 処理中のシリアルコードを送信する
        /// </summary>
        private void SendSerialCode(Action<string, ImmutableSerialCodeDistModel> success, Action<string, APIError> failure)
        {
            SerialCodeAPI api = null;

            // Always sends the head of the list; callers check IsEmpty before calling.
            string serialCode = mSerialCodes[0];

			api = new SerialCodeAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, data)=>{
				
				UserManager.Instance.MergeDistRewards(data.DistRewards);

				success(serialCode, data);
				
			}, (sender, apiError) => {
				failure(serialCode, apiError);	
			});
            // Locked during the request; the success and error alerts unlock the scene while they
            // are shown.
            MainScene.Instance.Lock(true);
			api.Send(serialCode);
        }

        /// <summary>
        /// カードクラスから渡されたシリアルコードを送信する
        /// </summary>
        private void SendInputSerialCode()
        {
			UnityEngine.Debug.Log("入力されたシリアルコード送信\n");

			SendSerialCode((serialCode, data) => {

                // The code is removed from the cache on success. The in-memory list drops it only
                // when the alert closes.
                SerialCodeHelper.ClearBySerialCode(SerialCodeType.INPUT_SERIALCODE, serialCode);
				ShowIncentiveSuccessAlert(data.Message, CheckNextInputSerialCode);

			}, (serialCode, apiError) => {
				// Only invalid-code errors clear the cache. Other failures leave the code cached,
				// so a later Check reloads it, while this run still moves past it when the alert
				// closes.
				if (APIStatusHelper.IsInvalidSerialCode(apiError.Status))
				{
                    SerialCodeHelper.ClearBySerialCode(SerialCodeType.INPUT_SERIALCODE, serialCode);
				}

				ShowIncentiveErrorAlert(apiError, CheckNextInputSerialCode);
			});
        }

        /// <summary>
        /// 友達招待クラスから渡されたシリアルコードを送信する
        /// </summary>
        private void SendFriendCampaignSerialCode()
        {
            UnityEngine.Debug.Log("友達招待のシリアルコード送信\n");

            var api = new InvitedAPI(UserManager.Instance.Session);
            var serialCode = mSerialCodes[0];

            // Friend codes go through InvitedAPI instead of SendSerialCode, but clear the cache
            // and show alerts in the same way.
            api.RegisterCallback((sender, message, rewards) => {

                UserManager.Instance.MergeDistRewards(rewards, true);

                SerialCodeHelper.ClearBySerialCode(SerialCodeType.FRIEND_CAMPAIGN, serialCode);
                ShowIncentiveSuccessAlert(message, CheckNextFriendSerialCode);

            }, (sender, apiError) => {
                if(APIStatusHelper.IsInvalidInvitedCode(apiError.Status))
                {
                    SerialCodeHelper.ClearBySerialCode(SerialCodeType.FRIEND_CAMPAIGN, serialCode);
                }

                ShowIncentiveErrorAlert(apiError, CheckNextFriendSerialCode);
            });

            MainScene.Instance.Lock(true);
            api.Send(serialCode);
        }
        
        /// <summary>
        /// シリアルコード配信演出完了
        /// </summary>
        private void Complete ()
        {
            // Set before the callback, so code inside the callback already sees Completed as true.
            Completed = true;
            if (mCompleteCallback != null)
            {
                mCompleteCallback();
                mCompleteCallback = null;
            }
        }
        
        /// <summary>
        /// 成功時のアラート表示
        /// </summary>
        private void ShowIncentiveSuccessAlert(string message, Action nextCallback)
        {
            MainScene.Instance.Unlock();

            Alert.Create(CameraHelper.AlertLayer, null, message, 
                (alert, index) => {
                MainScene.Instance.Lock(true);
                // Removing the head advances the queue. For example, with codes [A, B], closing
                // A's alert leaves [B] and nextCallback sends B.
                mSerialCodes.RemoveAt(0);

                if (nextCallback != null)
                {
                    nextCallback();
                }
                
            }, "閉じる", "sfx_sys005");
        }

		/// <summary>
		/// エラー時のアラート表示
		/// </summary>
		private void ShowIncentiveErrorAlert(APIError error, Action nextCallback)
		{
			MainScene.Instance.Unlock();

			AlertsFactory.CreateAPIError (CameraHelper.AlertLayer, error, 
                (alert, index) => {
				MainScene.Instance.Lock(true);
				// Same advance as the success path, so a failed code never blocks the rest of the
				// queue.
				mSerialCodes.RemoveAt(0);

                if (nextCallback != null)
                {
                    nextCallback();
                }
                
			}, "閉じる");
		}
        
        /// <summary>
        /// 次のシリアルコード送信をチェック
        /// </summary>
        private void CheckNextInputSerialCode()
        {
			// With the list now empty nothing is sent, and the phase's waiting loop ends on its
			// next frame.
			if (!IsEmpty) 
			{
				SendInputSerialCode();
			}
        }

        /// <summary>
        /// 次の友達招待のシリアルコード送信をチェック
        /// </summary>
        private void CheckNextFriendSerialCode()
        {
            if (!IsEmpty)
            {
                SendFriendCampaignSerialCode();
            }
        }

		/// <summary>
		/// シリアルコードの配列があるかどうかチェック
		/// </summary>
		private bool IsEmpty
		{
			get
			{
				// A null list counts as empty, covering the period before the first cache load.
				return mSerialCodes == null || mSerialCodes.Count == 0;
			}
		}
    }
}
