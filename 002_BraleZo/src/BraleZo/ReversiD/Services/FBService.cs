/*
 * Wraps the Facebook SDK login flow and delivers one status to a stored callback. Login saves the
 * callback in mLoginCallback and optionally logs out first. It then either succeeds at once,
 * initialises the SDK, or asks for read permissions. Complete calls the stored callback and clears
 * it, so each stored callback fires at most once. While the SDK is not yet initialised, Login only
 * runs FB.Init; the init handler then marks the service initialised and re-enters Login with the
 * same callback.
 */
using Facebook.Unity;

namespace BraleZo.ReversiD.Services {
	/// <summary>
	/// Facebook接続サービス.
	/// </summary>
	public sealed class FBService {
	    private System.Action<FBLoginStatus, string> mLoginCallback;

		/// <summary>
		/// ログイン完了の通知
		/// </summary>
		private void Complete(FBLoginStatus status, string message = null) {
			if (mLoginCallback != null) {
				mLoginCallback(status, message);
				mLoginCallback = null;
			}
		}
	    /// <summary>
		/// FBログイン状態.
		/// </summary>
		/// <value><c>true</c> if is logged in; otherwise, <c>false</c>.</value>
		public bool IsLoggedIn { get { return FB.IsLoggedIn; } }
		/// <summary>
		/// Facebook IDを取得.
		/// </summary>
		/// <value>The user identifier.</value>
		public string UserId { get { return Facebook.Unity.AccessToken.CurrentAccessToken.UserId; } }
		/// <summary>
		/// Facebookアクセストークン.
		/// </summary>
		/// <value>The access token.</value>
		public string AccessToken { get { return Facebook.Unity.AccessToken.CurrentAccessToken.TokenString; } }

	    private bool mInited;

		/// <summary>
		/// ログインを行う.
		/// </summary>
		/// <param name="loginAfterLogout">ログアウト後にログインするならtrue.</param>
		/// <param name="loginCallback">ログインの結果通知</param>
	    public void Login(bool loginAfterLogout, System.Action<FBLoginStatus, string> loginCallback) {
			// Stored before any early return, so that both Complete and the re-entry from the init
			// handler reach this callback.
			mLoginCallback = loginCallback;

			if (loginAfterLogout) {
				Logout();
			}

			if (IsLoggedIn && !loginAfterLogout) {
				UnityEngine.Debug.Log("Already logged in facebook.\n");
				Complete(FBLoginStatus.SUCCESS);
				return;
			}

			if (!mInited) {
				FB.Init (
					delegate {
						mInited = true;
						if(IsLoggedIn){
							Complete(FBLoginStatus.SUCCESS);
						} else {
							// Passes false so the retry does not log out again after the first
							// call already did.
							Login (false, mLoginCallback);
						}
					}, 
					delegate(bool isGameShown) {
						UnityEngine.Debug.Log ("Is game showing? " + isGameShown);
					}
				);
				return;
			}
			FB.LogInWithReadPermissions(null,(result) => {
				if(result.Error != null) {
					Complete(FBLoginStatus.ERROR,result.Error);
				} else if(!IsLoggedIn) {
					// When there is no error but the user is still not logged in, the result is
					// reported as a cancel, with a message for the user.
					Complete(FBLoginStatus.CANCEL,"Facebook連携に失敗しました。");
				} else {
					Complete(FBLoginStatus.SUCCESS);
				}
			});
		}
		/// <summary>
		/// ログアウト.
		/// </summary>
		public void Logout() {
			if (FB.IsLoggedIn) {
				FB.LogOut ();
			}
		}

		public override string ToString ()
		{
			return string.Format ("[FBService: IsLoggedIn={0}, UserId={1}, AccessToken={2}]", IsLoggedIn, UserId, AccessToken);
		}
	}
}
