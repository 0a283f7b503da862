/*
 * Change event data: whether the text passed validation, plus the text itself.
 */
using System;

namespace BraleZo.ReversiD.Views
{
	public class InputTextChangeEventArg : EventArgs
	{
		public InputTextChangeEventArg(bool isValidate, string text)
		{
			this.IsValidate = isValidate;
			this.Text = text;
		}

		public bool IsValidate;
		public string Text;
	}
}
