/*
 * Numeric input with a number-pad keyboard that keeps only characters CharUtils.IsNumber accepts
 * with its flag set, then applies the base filtering.
 */
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
	public class InputContactIdView : InputTextView
	{
		public InputContactIdView(MovieClip asset, int fontSize = 68, int maxChars = 11) : base(asset, false, fontSize, maxChars)
		{
			this.mKeyboardType = TouchScreenKeyboardType.NumberPad;
		}
		
		protected override void SetTextField(string text)
		{
			string newText = string.Empty;
			foreach (var c in text) {
				if (CharUtils.IsNumber(c, true)) {
					newText += c;
				}
			}
			
			base.SetTextField(newText);
		}
	}
}
