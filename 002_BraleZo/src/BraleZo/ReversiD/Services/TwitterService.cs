/*
 * Wraps the Fabric Twitter kit login and keeps the session's access token and secret. The stored
 * callback gets null on success, or a user-facing message that includes the API error text on
 * failure. An existing session is reported as a success without showing the login flow.
 */
using System;
using Fabric.Twitter;
using UnityEngine;

namespace BraleZo.ReversiD.Services
{
    public class TwitterService
    {
        public bool IsLoggedIn { get; private set; }
        public string UserId { get; private set; }
        public string AccessToken { get; private set; }
        public string AccessTokenSecret { get; private set; }

        /// <summary>
        /// Set by each Login call and invoked by whichever of the success or failure handlers runs.
        /// </summary>
        private Action<string> mLoginCallback;

        public TwitterService()
        {
        }

        public void Login(bool forceLogout, Action<String> callback)
        {
            forceLogout = true;
            if (forceLogout) {
				Logout();
			}

            mLoginCallback = callback;

            // Reuses an existing session, so success is reported synchronously inside Login.
            var session = Twitter.Session;
            if(session != null) {
                OnTwitterLogInSuccess(session);
                return;
            }

            //ログインボタンをタップしたときはログインを促す。
            //アプリ起動時は勝手にポップアップが出てこないようにForceLogInにしない。
            Twitter.LogIn(OnTwitterLogInSuccess, OnTwitterLogInFailure);
        }

        public void Logout()
        {
            IsLoggedIn = false;
            UserId = null;
            AccessToken = null;
            AccessTokenSecret = null;

            Twitter.LogOut();
        }

        private void OnTwitterLogInSuccess(TwitterSession session)
        {
            IsLoggedIn = true;
            AccessToken = session.authToken.token;
            AccessTokenSecret = session.authToken.secret;
            mLoginCallback(null);
        }

        /// <summary>
        /// Clears all stored credentials, so a failed login leaves the service logged out.
        /// </summary>
        private void OnTwitterLogInFailure(ApiError error)
        {
            IsLoggedIn = false;
            UserId = null;
            AccessToken = null;
            AccessTokenSecret = null;
            mLoginCallback("Twitter連携に失敗しました。\n\n["+error.message+"]");
        }
    }
}
