using System.Collections;
using UnityEngine;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Views {
	/// <summary>
	/// 駒サムネイルのインターフェース
	/// </summary>
	public interface IGamePieceThumbnail {
		/// <summary>
		/// The lower-case name lets a Component's own public gameObject property satisfy this
		/// member.
		/// </summary>
		GameObject gameObject{get;}
		bool IsHidden{get;}

		void Reset();

		/// <summary>
		/// 親の指定
		/// </summary>
		/// <param name="t"></param>
		void SetParent(Transform t);

		/// <summary>
		/// サムネイルの初期化
		/// </summary>
		/// <param name="isPlayersPiece">自分の駒ならtrue</param>
		void Initialize(string charaId, string charaUqId, bool isPlayersPiece);

		void Initialize(string charaId, Tribe tribe);

		/// <summary>
		/// サムネイルをカード一覧の場所に移動
		/// </summary>
		void Sync(bool isInit);

		void Hide();

		/// <summary>
		/// 駒の表示をサムネイルに戻す
		/// </summary>
		/// <returns></returns>
		IEnumerator Back(SubstanceMode mode);

		/// <summary>
		/// キャラサムネイルを指定部族のスキルに合わせて塗り替える
		/// </summary>
		/// <param name="tex"></param>
		void SetTexture(Texture2D tex, Tribe tribe);
		/// <summary>
		/// 削除
		/// </summary>
		void Destroy();
	}
}
