using Facebook.Unity;

namespace BraleZo.ReversiD.Services
{
	/// <summary>
	/// ログイン状態.
	/// </summary>
	public enum FBLoginStatus
	{
		/// <summary>
		/// ログイン成功.
		/// </summary>
		SUCCESS = 0,
	
		/// <summary>
		/// エラー.
		/// </summary>
		ERROR,
	
		/// <summary>
		/// キャンセル.
		/// </summary>
		CANCEL,
		// The name SNSLinkHelper checks.
		SUCCEEDED = SUCCESS,
	}
}
