using BraleZo.ReversiD.Common;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
	public class InputNumberView : InputTextView
	{
		public InputNumberView(MovieClip asset, int fontSize = 68, int maxChars = 10) : base(asset, false, fontSize, maxChars)
		{
			this.mKeyboardType = TouchScreenKeyboardType.NumberPad;
			TextFormat tf = this.mInput_txt.textFormat;
			tf.font = ReversidText.FONT_GOTHIC;
			this.mInput_txt.textFormat = tf;
			this.mInput_txt.y = 13;
		}
		
		public int Number
		{
			// Throws when the text is empty. A number above int.MaxValue, as ten digits can be, reads
			// as int.MaxValue, which callers refuse as more than is held or paid for.
			get { return (int)System.Math.Min(long.Parse(this.Text), int.MaxValue); }
			set { this.Text = value.ToString(); }
		}

		protected override bool Validate()
		{
			// Any non-empty text is valid. The base whitespace check is not used, because the text
			// holds only digits.
			return this.Text.Length > 0;
		}

		protected override void SetTextField(string text)
		{
			// Removes every non-digit character before the base filters run.
			string newText = System.Text.RegularExpressions.Regex.Replace(text.ToString(), @"[^\d]", string.Empty);
			base.SetTextField(newText);
		}
	}
}
