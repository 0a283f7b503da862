/*
 * Normal assist with a cost cap, the NORMAL type and a fixed name. No description or tribe is set.
 */
using System;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// 通常版デッキのアシストクラス
	/// </summary>
	public class NormalDeckAssistModel : AbstractDeckAssistModel
	{
		public NormalDeckAssistModel(int assistCost) : base(assistCost)
		{
			Type = DeckAssistType.NORMAL;
			Name = "通常";
		} 
	}
}
