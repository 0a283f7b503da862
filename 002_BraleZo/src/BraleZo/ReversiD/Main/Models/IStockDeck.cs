/*
 * Describes a saved deck that is both an ICardDeck and non-generic enumerable, adding id, save
 * time, comment, favorite, leader card and DeckMaster.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public interface IStockDeck : System.Collections.IEnumerable, ICardDeck
	{
		int Id { get; }
		/// 保存時間（UNIXTimeSec）
		double SaveTime { get; }
		string Comment { get;}
		bool Favorite { get;}
		ICard LeaderCard { get;}
		DeckMaster DeckMaster { get; }
	}
}
