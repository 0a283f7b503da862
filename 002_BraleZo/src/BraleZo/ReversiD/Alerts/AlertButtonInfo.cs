/*
 * Plain holder pairing a button index, style and label, with a Target slot for the AlertButton
 * made from it.
 */
using pumpkin.display;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Alerts
{

	/**
	 * アラートボタンの表示情報
	 */
	public class AlertButtonInfo
	{
		public int Index;
		public AlertButtonStyle Style;
		public string Label;
		public AlertButton Target;

		public AlertButtonInfo (int index, AlertButtonStyle style, string label)
		{
			Index = index;
			Style = style;
			Label = label;
		}
	}
}
