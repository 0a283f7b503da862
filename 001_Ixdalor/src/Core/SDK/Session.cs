using System.Security.Cryptography;

namespace Ixdalor.Core.SDK
{
	/// <summary>
	/// Process-wide holder of one Credentials object. Callers get this same object, so changes made
	/// through Credentials show up here.
	/// </summary>
	internal class Session
	{
		private static Session instance;

		private Credentials credentials = new Credentials ();
		
		public Session ()
		{
		}

		public static Session Instance {
			get {
				// Created lazily on first access.
				if (instance == null) {
					instance = new Session ();
				}
				return instance;
			}
		}

		public void SetConsumer (string consumerKey, string consumerSecret)
		{
			this.credentials.ConsumerKey = consumerKey;
			this.credentials.ConsumerSecret = consumerSecret;
		}

		public void SetToken (string token, string tokenSecret)
		{
			this.credentials.Token = token;
			this.credentials.TokenSecret = tokenSecret;
		}

		/// <summary>
		/// Returns consumer and token values.
		/// </summary>
		public Credentials Credentials {
			get {
				return this.credentials;
			}
		}
		
		/// <summary>
		/// Clean current user session. This method will remove active token values.
		/// </summary>
		public void DeleteUserSession ()
		{
			// Clears only the token pair. The consumer key and secret from SetConsumer stay set.
			this.credentials.Token = string.Empty;
			this.credentials.TokenSecret = string.Empty;
		}
	}
}
