/*
 * Input for a twelve-digit user id, shown in groups of four separated by two spaces, with a
 * number-pad keyboard that receives only the digits.
 */
using System;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
	/// <summary>
	/// ユーザーID入力ビュー
	/// </summary>
	public class InputUserIdView : InputTextView
	{
		/// <summary>
		/// 有効なユーザーIDの文字数
		/// </summary>
		public const int VALID_USER_ID_COUNT = 12;
		
		/// <summary>
		/// 区切り文字
		/// </summary>
		public const string DELIMITER = "  ";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public InputUserIdView(MovieClip asset) : base(asset, false, 65, VALID_USER_ID_COUNT)
		{
			// Leaves room for the two delimiters: 12 + 2 * 2 = 16 characters.
			this.mInput_txt.maxChars = VALID_USER_ID_COUNT + DELIMITER.Length * 2;
			this.mKeyboardType = TouchScreenKeyboardType.NumberPad;
		}
		
		/// <summary>
		/// 区切り文字を除去する
		/// </summary>
		/// <param name="idWithDelimiter">区切り文字ありのID</param>
		public static string ConvertId(string idWithDelimiter)
		{
			string newId = string.Empty;
			foreach (var c in idWithDelimiter) {
				// Keeps only numeric characters, which also drops the delimiter spaces.
				if (Char.IsNumber(c)) {
					newId += c;
				}
			}
			
			return newId;
		}
		
		/// <summary>
		/// 区切り文字を加える
		/// </summary>
		/// <param name="id">ID</param>
		public static string ConvertIdWithDelimiter(string id)
		{
			string newId = string.Empty;
			foreach (var c in id) {
				if (char.IsNumber(c)) {
					newId += c;
				}
			}
		
			id = newId;
			newId = string.Empty;
			for (int i = 0; i < id.Length; ++i) {
				// A delimiter goes before the fifth and ninth digits, so "123456789012" becomes
				// "1234  5678  9012".
				if (i == 4 || i == 8) {
					if (char.IsNumber(id[i])) {
						newId += DELIMITER;
						newId += id[i];
					}
				} else {
					if (char.IsNumber(id[i])) {
						newId += id[i];
					}
				}
			}

			return newId;
		}

		/// <summary>
		/// ユーザーID
		/// </summary>
		public string Id
		{
			get { return ConvertId(this.Text); }
			set { this.Text = value; }
		}
		
		/// <summary>
		/// テキストを検証する
		/// </summary>
		protected override bool Validate()
		{
			// Counts digits only, so the delimiters do not affect the twelve-digit rule.
			return this.Id.Length == VALID_USER_ID_COUNT && base.Validate();
		}

		/// <summary>
		/// テキストフィールドセット
		/// </summary>
		protected override void SetTextField(string text)
		{
			// The spaces survive the base filter because PATTERN_1 allows the space character.
			base.SetTextField(ConvertIdWithDelimiter(text));
		}

		/// <summary>
		/// キーボードにテキストを設定する
		/// </summary>
		/// <param name="text">テキスト</param>
		protected override void SetKeyboardText(string text)
		{
			if (this.mDestroy || this.mKeyboard == null) {
				return;
			}
			// The keyboard gets the bare digits; per-frame polling sends them back through
			// SetTextField, which adds the delimiters again.
			this.mKeyboard.text = this.Id;
		}
		
		/// <summary>
		/// エディターで入力された時
		/// </summary>
		/// <param name="e">イベント引数</param>
		protected override void OnChangedInEditor(CEvent e)
		{
			this.SetTextField(this.mInput_txt.text);
		}
	}
}
