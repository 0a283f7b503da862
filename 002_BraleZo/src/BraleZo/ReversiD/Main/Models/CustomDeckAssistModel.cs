/*
 * Custom assist that pins a tribe along with the cost cap. With UNKNOWN, Name and Description stay
 * null and only the cost limit applies.
 */
using System;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// カスタム選択時のアシストクラス
	/// </summary>
	public class CustomDeckAssistModel : AbstractDeckAssistModel
	{
		public CustomDeckAssistModel(int assistCost, DeckMaster deckMaster) : base(assistCost)
		{
			Type = DeckAssistType.CUSTOM;
			AssistDecKMaster = deckMaster;
			if (deckMaster != DeckMaster.UNKNOWN)
			{
				Name = DeckMasterHelper.GetName(deckMaster);
				// Cost 40, for example, gives the tribe description followed by "最大コストは40です。".
				Description = DeckMasterHelper.GetDescription(deckMaster) + "最大コストは" + assistCost + "です。";
			}
		} 
	}
}
