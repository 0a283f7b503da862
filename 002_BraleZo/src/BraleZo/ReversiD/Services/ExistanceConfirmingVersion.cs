#region Usage

#endregion

namespace BraleZo.ReversiD.Services
{
	/// <summary>
	/// Selects the liveness protocol; values start at one, so zero is not a valid version.
	/// </summary>
	public enum ExistanceConfirmingVersion {
		
		/// <summary>
		/// 現行のもの。未タップ後 一定の時間で接続要求を投げ続ける。
		/// </summary>
		HeartBeat = 1,

		/// <summary>
		/// 未タップ後 一定の時間で自分の生存を確認する。
		/// タップ後 一定の時間で相手の生存を確認し、生きていなければ自分から見た敗を処理する。
		/// </summary>
		OpponentLiveStatus = 2,
		// The opponent's presence confirmed by the signal of the play connection.
		BySIGNAL = 3,
	}
}
