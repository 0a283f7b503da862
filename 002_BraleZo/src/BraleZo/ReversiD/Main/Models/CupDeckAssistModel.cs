/*
 * Cup assist: it keeps the given cost cap and description, sets the CUP type and its display name,
 * and sets no tribe.
 */
using System;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// カップ戦版のアシストクラス
	/// </summary>
	public class CupDeckAssistModel : AbstractDeckAssistModel
	{
		public CupDeckAssistModel(int assistCost, string description) : base(assistCost, description)
		{
			Type = DeckAssistType.CUP;
			Name = "カップ戦";
		} 
	}
}
