/*
 * Connects the Android login plugin to C# callbacks through one shared GameObject that carries
 * LineServiceCallback. The GameObject's name is passed to the Java plugin on login and logout.
 * LINE_SUCCESS and LINE_FAILED forward to LoginComplete, which records the token and the login
 * state and then hands the caller of Login only the error message, null on success.
 */
using System;
using UnityEngine;


namespace BraleZo.ReversiD.Services
{
	internal class LineServiceCallback : MonoBehaviour
	{
		public Action<string, string> LoginResultCallback;

		public void LINE_SUCCESS(string accessToken)
		{
			if (LoginResultCallback != null)
			{
				LoginResultCallback(accessToken, null);
			}
		}

		public void LINE_FAILED(string message)
		{
			Debug.LogError("LINGE LOGIN FAILED : " + message);
			// Plus signs in the failure text become spaces before the text is wrapped in a message
			// for the user.
			message = message.Replace("+", " ");
			message = "LINE連携に失敗しました。\n\n[" + message + "]";
			
			if (LoginResultCallback != null)
			{
				LoginResultCallback(null, message);
			}
		}
	}

	public class LINEService
	{
		const string CALLBACK_GAMEOBJECT_NAME = "LineServiceCallback";
		static GameObject mGameObject;
		Action<string> mLoginCallback;

		public LINEService()
		{
			if (mGameObject == null)
			{
				mGameObject = new GameObject(CALLBACK_GAMEOBJECT_NAME);
				mGameObject.AddComponent<LineServiceCallback>();
			}

			var callback = mGameObject.GetComponent<LineServiceCallback>();
			// Each new LINEService takes over the shared callback, so only the most recently
			// created instance receives results.
			callback.LoginResultCallback = LoginComplete;
		}

		public bool IsLoggedIn { get; private set; }

		public string AccessToken { get; private set; }

		/// <summary>
		/// Destroy clears the callback and removes the shared object; the next LINEService
		/// constructor creates it again.
		/// </summary>
		public void Destroy()
		{
			if (mGameObject == null) return;

			var callback = mGameObject.GetComponent<LineServiceCallback>();
			callback.LoginResultCallback = null;

			GameObject.DestroyImmediate(mGameObject);
			mGameObject = null;
			mLoginCallback = null;
		}

		public void Login(bool forceLogout, Action<string> callback)
		{
			mLoginCallback = callback;

			using (var cs = new AndroidJavaClass("evdemex.LineConnectPlugin"))
			{
				cs.CallStatic("login", CALLBACK_GAMEOBJECT_NAME);
			}
		}

		public void Logout()
		{
			IsLoggedIn = false;
			AccessToken = null;

			using (var cs = new AndroidJavaClass("evdemex.LineConnectPlugin"))
			{
				cs.CallStatic("logout", CALLBACK_GAMEOBJECT_NAME);
			}
		}

		void LoginComplete(string accessToken, string errorMessage)
		{
			IsLoggedIn = errorMessage == null;
			AccessToken = accessToken;

			if (mLoginCallback != null)
			{
				mLoginCallback(errorMessage);
			}
		}
	}
}
