/*
 * Passcode input that keeps only characters CharUtils accepts as numbers or letters, then applies
 * the base filtering.
 */
using BraleZo.ReversiD.Utils;
using pumpkin.display;

namespace BraleZo.ReversiD.Views
{
	public class InputPasscodeView : InputTextView
	{
		public InputPasscodeView(MovieClip asset, int fontSize = 68, int maxChars = 10) : base(asset, false, fontSize, maxChars)
		{
		}

		protected override void SetTextField(string text)
		{
			string newText = string.Empty;
			foreach (var c in text) {
				if (CharUtils.IsNumber(c, true) || CharUtils.IsAlphabet(c, false)) {
					newText += c;
				}
			}
			
			base.SetTextField(newText);
		}
	}
}
