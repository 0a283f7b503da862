/*
 * Class match assist: it keeps the given cost cap and description, sets the CLASS_MATCH type and
 * its display name, and sets no tribe.
 */
using System;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// クラスマッチ版のアシストクラス
	/// </summary>
	public class ClassMatchDeckAssistModel : AbstractDeckAssistModel
	{
		public ClassMatchDeckAssistModel(int assistCost, string description)
			: base(assistCost, description)
		{
			Type = DeckAssistType.CLASS_MATCH;
			Name = "クラスマッチ";
		} 
	}
}
