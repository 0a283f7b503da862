#region Usage


#endregion

namespace BraleZo.ReversiD.Services
{
	/// <summary>
	/// Message kinds exchanged during a match; values are numbered from zero in order, so both
	/// peers need the same ordering.
	/// </summary>
	public enum CommandType
	{
		/// 準備
		PREPARING = 0,

		/// 開戦
		STARTING,

		/// ターン時間同期
		TURN_START_SYNC,

		/// 石の位置
		PLACED_PIECE,

		/// 時間切れ
		I_TIME_OUT,

		/// デッキ番号
		DECK_NO,

		/// チャット
		CHAT,

		/// サーバからのエコー
		BEAT_ECHO,

		/// 生存確認
		GET_STATE,

		// 生存確認応答
		RETURN_STATE,

		// 生存リクエスト
		OPPONENT_LIVE_STATUS,

		/// 招待承諾
		ACCEPT_INVITE
	}
}
