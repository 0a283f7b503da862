// Stand-in for the Twitter kit of the Fabric SDK for Unity (Fabric.Twitter): a sign-in service, not rebuilt.
// There is never a session, and a sign-in request fails as cancelled.
using System;

namespace Fabric.Twitter
{
	public class TwitterAuthToken
	{
		public string token;
		public string secret;
	}

	public class TwitterSession
	{
		public TwitterAuthToken authToken;
	}

	public class ApiError
	{
		public int code;
		public string message;

		public ApiError(int code, string message)
		{
			this.code = code;
			this.message = message;
		}
	}

	public static class Twitter
	{
		// Nobody is signed in.
		public static TwitterSession Session { get { return null; } }

		public static void LogIn(Action<TwitterSession> successCallback, Action<ApiError> failureCallback)
		{
			if (failureCallback != null) failureCallback(new ApiError(1, "cancelled"));
		}

		public static void LogOut()
		{
		}
	}
}
