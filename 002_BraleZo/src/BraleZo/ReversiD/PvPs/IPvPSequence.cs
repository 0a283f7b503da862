#region Usage

using System;
using System.Collections;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Services;
using SimpleJSON;

#endregion

namespace BraleZo.ReversiD.PvPs
{	
	/// <summary>
	/// The preparing message: who moves first, which stage and board, and both decks as raw JSON.
	/// </summary>
	public struct PvPInfoMessage
	{
		//準備時メッセージ
		public string _initiativeOwner;	//誰が先攻か
		public string _stageAssetId;	//なんのStageを使うか
		public string _boardId;			//なんのBoardを使うか
		public JSONNode _deckHost;		// p _sessionData
		public JSONNode _deckGuest;		// p _sessionData
	}

	/// <summary>
	/// The starting message, adding battle number, class match win streaks, rankings, team colours
	/// and stamps.
	/// </summary>
	public struct PvPInfoMessage2
	{
		//開始時メッセージ
		public string _battleNo;
		
		//クラスマッチ用の情報
		public int _hostContinuousWinCount;	//n_win_count
		public int _guestContinuousWinCount;
		
		public int _hostRanking;//n_ranking
		public int _guestRanking;
		public string _bwOwnerTeam;//s_bw
		public string _bwOpponentTeam;//s_bw2
		public string _stampNode;//a_stamp
	}

	/// <summary>
	/// PvP turn and handshake steps are coroutines. The preparing exchange comes before the
	/// starting exchange, and each accept step takes a callback for when the opponent disconnects.
	/// </summary>
	public interface IPvPSequence
	{

		/// <summary>
		/// [Main] 上位実行
		/// </summary>
		IEnumerator Game_TurnOwner(PvPPlayConnection playServer, IPlaceCommand cmd, Action callback_allowInput, Func<IPlaceCommand> timeout, Action callback_acceptPutPiece, Action callback_acceptTimeout);


		/// <summary>
		/// [Main] 下位順守
		/// </summary>
		IEnumerator Game_Opponent(PvPPlayConnection playServer, IPlaceCommand cmd);


		/// <summary>
		/// [Sub] 準備電文送信
		/// </summary>
		IEnumerator PreparingMessage(PvPPlayConnection playServer, JSONClass message, Action callback);


		/// <summary>
		/// [Sub] 準備電文受信
		/// </summary>
		IEnumerator AcceptPreparingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage> callback, Action callback_disconnectOpponent);


		/// <summary>
		/// [Sub] 開始電文送信
		/// </summary>
		IEnumerator SendStartingMessage(PvPPlayConnection playServer, JSONClass message, Action callback);


		/// <summary>
		/// [Sub] 開始電文受信
		/// </summary>
		IEnumerator AcceptStartingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage2> callback, Action callback_disconnectOpponent);

		/// <summary>
		/// Release connection resources once the match ends or is abandoned.
		/// </summary>
		void Destroy();

	}

}
