/*
 * Cost-only assist with no tribe or description. The name is "コスト" plus the cost, so 30 gives
 * "コスト30".
 */
using System;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// コスト変更時のアシストモデル
	/// </summary>
	public class MaxCostAssistModel : AbstractDeckAssistModel
	{
		public MaxCostAssistModel(int assistCost) : base(assistCost)
		{
			Type = DeckAssistType.MAX_COST;
			Name = "コスト" + AssistCost;
		} 
	}
}
