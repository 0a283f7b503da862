#region Usage


#endregion

namespace BraleZo.ReversiD.Main.PvP
{
	public enum PvPReadyStatus
	{
		/// <summary>
		/// Zero means no status was set yet; OK is pinned to one, and the error codes follow in
		/// declared order, so inserting a member renumbers every later value.
		/// </summary>
		UNKNOWN = 0,

		/// 準備完了
		OK = 1,

		/// 接続中
		CONNECTING,

		/// 通信上のエラー
		SOCKET_ERROR,
		
		// ie"errors.live.auth_nomemid"; メンバーIDが空
		ERRORS_LIVE_AUTH_NOMEMID,

		// ie"errors.live.auth.nodata.session";
		ERRORS_LIVE_AUTH_NODATA_SESSION,

		//  validate(引数) エラー
		ERRORS_LIVE_AUTH_INVALID_SESSIONDATA,

		// ie"errors.live.nodata.have.enough.stamina"; スタミナ不足
		ERRORS_LIVE_NODATA_HAVE_ENOUGH_STAMINA, 

		//  ie"errors.live.nodata.strength"; 強さが不正
		ERRORS_LIVE_NODATA_STRENGTH,

		//  ie"errors.live.rival.offline"; 対戦相手がオフラインになっていた
		ERRORS_LIVE_OFFLINE_RIVAL,  

		//  ie"errors.play.auth_nomemid"; メンバーIDが空
		ERRORS_PLAY_AUTH_NOMEMID,   

		//  ie"errors.play.auth.no.session"; セッションIDが空
		ERRORS_PLAY_AUTH_NODATA_SESSION,

		//  validate(引数) エラー
		ERRORS_PLAY_AUTH_INVALID_SESSIONDATA,

		//  ie"errors.play.invalid_rival";
		ERRORS_PLAY_INVALID_RIVAL,

		//  ie"errors.play.offline_rival";
		ERRORS_PLAY_OFFLINE_RIVAL,

		//  FindOrCreateItselfで片方がCreateRoomした
		ERRORS_PLAY_CREATEERROR,

		// (ie後者)"errors.play.invalid_roomid";
		ERRORS_PLAY_INVALID_ROOMID, 

		//  ie"errors.play.closed_room";
		ERRORS_PLAY_CLOSED_ROOM,    

		//  ie"errors.play.overcount_room";
		ERRORS_PLAY_OVERCOUNT_ROOM,

		// (ie後者)"errors.play.already_enter_myself";
		ERRORS_PLAY_ALREADYENTER_ROOM, 
		
		//  (ie後者)"errors.pvp.timeout";
		ERRORS_PVP_TIMEOUT,

		//  不正なステータス
		ERRORS_INVALID_STATUS,
	};

}
