/*
 * Focus event data: true when the keyboard opens, false when it closes.
 */
using System;

namespace BraleZo.ReversiD.Views
{
	public class InputTextFocusEventArg : EventArgs
	{
		public InputTextFocusEventArg(bool isFocus)
		{
			this.IsFocus = isFocus;
		}
		
		public bool IsFocus { get; private set; }
	}
}
