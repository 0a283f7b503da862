// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a sign-in service, not rebuilt.
// Initialising works; nobody is ever signed in, and a sign-in request comes back cancelled.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public class AccessToken
	{
		public string UserId { get; private set; }

		public string TokenString { get; private set; }

		// Nobody is signed in, so there is no current token.
		public static AccessToken CurrentAccessToken { get; private set; }
	}

	public static class FB
	{
		// A cancelled sign-in: no error, and still nobody signed in.
		class LoginResult : ILoginResult
		{
			public string Error { get { return null; } }
		}

		public static bool IsLoggedIn { get { return false; } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (callback != null) callback(new LoginResult());
		}

		public static void LogOut()
		{
		}
	}
}
