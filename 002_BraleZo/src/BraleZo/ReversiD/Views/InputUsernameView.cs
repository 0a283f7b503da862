using System;
using pumpkin.display;

namespace BraleZo.ReversiD.Views
{
	/// <summary>
	/// ユーザー名入力ビュー
	/// </summary>
	public class InputUsernameView : InputTextView
	{
		/// <summary>
		/// 有効な文字数の最大値
		/// </summary>
		public const int VALID_MAX_COUNT = 8;
		
		/// <summary>
		/// 有効な文字数の最小値
		/// </summary>
		public const int VALID_MIN_COUNT = 1;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public InputUsernameView(MovieClip asset) : base(asset, false, 68, VALID_MAX_COUNT)
		{
		}
		
		/// <summary>
		/// 入力されているユーザー名
		/// </summary>
		public string Username
		{
			get { return this.mInput_txt.text; }
		}

		/// <summary>
		/// テキストを検証する
		/// </summary>
		protected override bool Validate()
		{
			// Length is counted after filtering. Since maxChars is also 8, the maximum mainly
			// matters for text set through code.
			return this.Username.Length <= VALID_MAX_COUNT && this.Username.Length >=  VALID_MIN_COUNT && base.Validate();
		}
		
		/// <summary>
		/// テキストフィールドをセットする
		/// </summary>
		/// <param name="text">テキスト</param>
		protected override void SetTextField(string text)
		{
			// Removes all whitespace, so a name cannot contain spaces.
			string newText = System.Text.RegularExpressions.Regex.Replace(text.ToString(), @"\s", string.Empty);
			base.SetTextField(newText);
		}
	}
}
