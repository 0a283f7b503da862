namespace Ixdalor.Core.SDK
{
	/// <summary>
	/// Consumer key and secret are required. Token, TokenSecret and UserID start as empty strings,
	/// never null.
	/// </summary>
	class Credentials
	{
		public string ConsumerKey { get; set; }
		public string ConsumerSecret { get; set; }

		public string Token { get; set; } // Empty is Acceptable.
		public string TokenSecret { get; set; } // Empty is Acceptable.
		public string UserID { get; set; } // Empty is Acceptable.

		public Credentials()
		{
			this.Token = string.Empty;
			this.TokenSecret = string.Empty;
			this.UserID = string.Empty;
		}
	}
}
