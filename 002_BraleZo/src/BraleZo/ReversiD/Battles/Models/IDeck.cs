/*
 * Deck contract exposing total and current HP, an expanded-HP flag, an empty flag, the backstage,
 * the leader, card lists and a region. Only CurrentHP and Cards can be set. The other members are
 * read-only, and changes to them go through InitializeBackStage and RemoveThenDrawOne.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Battles.Models {
	public interface IDeck {
		int TotalHP {get;}
		int CurrentHP {get; set;}
		bool IsExpandedTotalHP {get;}
		bool IsEmpty {get;}

		IBackStage BackStage { get;}
		ICard Leader { get;}

		List<ICard> Cards { get; set; }
		List<ICard> AllCards { get;}

		Region Region { get;}

		void InitializeBackStage();

		ICard RemoveThenDrawOne();
	}
}
