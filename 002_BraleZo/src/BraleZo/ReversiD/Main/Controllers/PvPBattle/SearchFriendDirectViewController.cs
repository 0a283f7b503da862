/*
 * Runs the screen where the player types another player's ID to find a direct opponent. The last
 * entered ID is loaded from user prefs and shown in the input view. Submitting an ID rejects the
 * player's own ID with an alert. Otherwise it saves the ID back to prefs, locks the scene, and
 * asks the search helper for that user. Success unlocks and pushes the opponent list: the
 * converted opponent only when it is non-null and real-time, otherwise null. The view also offers
 * cancel and copying the player's own ID.
 */
using BraleZo.ReversiD.Alerts;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Utils;


namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	public class SearchFriendDirectViewController : AbstractSearchViewController
	{
		/// <summary>
		/// Holds the most recent ID the player submitted. It starts from prefs so the field is
		/// prefilled on the next visit.
		/// </summary>
		private string mInputUserUqId = string.Empty;

		private SearchFriendDirectView mSearchView_mc;

		public SearchFriendDirectViewController(DisplayObjectContainer container)
			: base(container)

		{
			this.Content = Content.PVP_SEARCH_FRIEND_DIRECT;
			this.Title = "プレイヤーID入力";

			mInputUserUqId = UserPrefs.InputPvPOpponentUserUqId;

			this.ReadyType = PvPReadyType.FD;
		}


		#region Overridden from AppViewController

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			ConnectPvP();
			AddSearchView();
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		#endregion


		#region Overridden from AbstractSearchViewController

		protected override void AddSearchView()
		{
			base.AddSearchView();

			mSearchView_mc = new SearchFriendDirectView(
				userUqId =>
				{
					Search(userUqId);
				},
				() =>
				{
					CancelReady();
				},
				() =>
				{
					CopyPlayerId();
				});

			mSearchView_mc.FriendId = mInputUserUqId;
			mView_mc.addChild(mSearchView_mc);
		}

		protected override void RemoveSearchView()
		{
			if (mSearchView_mc != null)
			{
				mSearchView_mc.Destroy();
				mView_mc.removeChild(mSearchView_mc);
				mSearchView_mc = null;
			}
		}

		#endregion


		private void Search(string userUqId)
		{
			// Comparing against the logged-in user's ID blocks a self-search before any lock or
			// API call. In that case prefs keep the previous value.
			if (userUqId == UserManager.Instance.User.UserUqId)
			{
				AlertsFactory.CreateCantSearchOwnId(CameraHelper.AlertLayer);
				return;
			}

			mInputUserUqId = userUqId;
			// The ID is saved before the request, so it stays in prefs even if the search then
			// fails.
			UserPrefs.InputPvPOpponentUserUqId = mInputUserUqId;

			// This lock is released on both the success path and the error path.
			MainScene.Instance.Lock();
			mSearchHelper.SearchUserUqId(
				UserManager.Instance.Session,
				userUqId,
				opponent =>
				{
					SuccessSearch(opponent);
				},
				apiError =>
				{
					MainScene.Instance.Unlock();
					AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError);
				}
			);
		}

		private void SuccessSearch(ImmutablePvPBattleOpponentModel opponent)
		{
			MainScene.Instance.Unlock();


			// Both a missing opponent and a non-real-time opponent fall to the null branch, so
			// PushOpponentListIfRequired receives no list.
			if (opponent != null && opponent.RealTime)
			{
				PushOpponentListIfRequired(ReadyType, ConvertOpponentList(opponent));
			}
			else
			{
				PushOpponentListIfRequired(ReadyType, null);
			}
		}


		private void CopyPlayerId()
		{
			ClipboardPlugin.Copy(UserManager.Instance.User.UserUqId);

			// The alert's dismissal callback is empty; closing it only dismisses the notice.
			AlertsFactory.CreateClipboardCopy(mContainer_mc.stage,
				(alert, index) =>
				{
				}
			);
		}
	}
}
