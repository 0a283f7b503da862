/*
 * Serializes a deck and sends it in text chunks of at most 500 characters. Chunks go out one at a
 * time. Each one is sent only from the completion callback of the previous con.Game call, and
 * success fires after the last one. The error callback is handed to every send, so a failed chunk
 * ends the chain without calling success.
 */
using System;
using System.Text;
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Services
{
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// デッキ送信クラス
	/// </summary>
	/////////////////////////////////////////////////////////////////////////////////////////////////////////
	public class DeckSender
	{
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// コンストラクタ
		// ======================================================================
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		public DeckSender() {
		}


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// メソッド
		// ======================================================================
		/// <summary>
		/// デッキを送信する
		/// </summary>
		/// <param name='con'>接続</param>
		/// <param name='deck'>送信するデッキ</param>
		/// <param name='success'>送信時成功コールバック</param>
		/// <param name='error'>送信時失敗コールバック</param>
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		public void Send(PvPPlayConnection con, object deck, Action success, Action<string> error) {
			// Any object is accepted and turned into a string before splitting.
			string data = ReversidUtils.Serialize(deck);
			SendSplitData(con, data, success, error);
		}


		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// プライベートメソッド
		// ======================================================================
		/// <summary>
		/// 一定サイズごとにパケットを分割して送信する
		/// </summary>
		/// <param name='con'>接続</param>
		/// <param name='data'>送信するデータ</param>
		/// <param name='success'>送信時成功コールバック</param>
		/// <param name='error'>送信時失敗コールバック</param>
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		private void SendSplitData(PvPPlayConnection con, string data, Action success, Action<string> error) {
			// 500文字ごとに分割して送信する
			int cursor = 0;
			StringBuilder builder = new StringBuilder();
			builder.Append(data);

			int length = builder.Length;
			List<string> splitted = new List<string>();
			// Cuts consecutive slices of up to 500 characters. For example, 1200 characters give
			// chunks of 500, 500 and 200.
			while (cursor < length) {
				StringBuilder str = new StringBuilder(500);
				while (cursor < length && str.Length < 500) {
					str.Append(builder[cursor++]);
				}
				splitted.Add(str.ToString());
			}
			_SendSplitData(con, splitted, success, error);
		}

		/// <summary>
		/// This method consumes the list: each call removes the head and sends it. Index counts
		/// chunks already sent, starting at 0.
		/// </summary>
		private void _SendSplitData(PvPPlayConnection con, List<string> splitted, Action success, Action<string> error, int index = 0) {
			string part = splitted[0];
			splitted.RemoveAt(0);
			JSONClass json = new JSONClass();
			json["type"  ] = "deck";
			json["data"  ] = part;
			// The index lets the receiver order the chunks. The eof flag is true only on the last
			// chunk, because it is computed after the head has been removed.
			json["index" ].AsInt  = index;
			json["eof"   ].AsBool = splitted.Count == 0;

			con.Game(CommandType.DECK_NO, json, () =>
			{
				if (splitted.Count > 0) {
					// The recursion runs inside the completion callback, which keeps one chunk in
					// flight at a time. The pre-increment sends the next index, for example 1
					// after 0.
					_SendSplitData(con, splitted, success, error, ++index);
				} else {
					success();
				}
			}, error);
		}


		// end of method definitions.

	}
}
