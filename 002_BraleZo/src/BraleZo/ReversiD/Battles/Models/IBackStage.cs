/*
 * Contract for a card holding area with entry lists, lock and modified flags, a selected index,
 * slot flags, and the last submitted and added cards. Cards are added, removed, submitted or
 * force-submitted by index and found by unique id, and the area can be cloned or exported as a
 * JSON array.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Battles.Models
{
	public interface IBackStage {
		List<ICard> AllEntries { get;}
		List<ICard> Entries { get;}
		bool IsLocked { get;}
		bool IsModified { get;}
		int SelectedIndex {get;set;}
		bool[] Slots { get;}
		int LastSubmitIndex { get;}
		/// <summary>
		/// 直前にセットされたカード
		/// </summary>
		/// <value>The last submit.</value>
		ICard LastSubmit { get;}
		/// <summary>
		/// 最後に追加されたカード
		/// </summary>
		/// <value>The last added.</value>
		ICard LastAdded { get;}
		bool HasAura { get;}
		bool IsEntried(string cardUqId);
		ICard Add(ICard card);
		void Remove(ICard card);
		void Submit(ICard card);
		ICard GetCardByUqId(string cardUqId);
		void ForceSelectCard(ICard card);
		void RemoveAll();
		IBackStage Clone();
		JSONArray ToJSON_simple();

		ICard ForceSubmit(int index);

		void FixReference(IEnumerable<ICard> allCards);
    }
}
