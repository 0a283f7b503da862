/*
 * Keeps card box states in memory only, in a process-wide static table keyed by CardBoxCacheKey,
 * with one dictionary of states per type under each key.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Main.Models; // for ICardBoxState

namespace BraleZo.ReversiD.Caches
{
	public static class CardBoxStateCache
	{
		static Dictionary<CardBoxCacheKey, Dictionary<CardBoxStateType, ICardBoxState>> mCacheTable = new Dictionary<CardBoxCacheKey, Dictionary<CardBoxStateType, ICardBoxState>>();
		
		public static void UnsetAll()
		{
			mCacheTable.Clear();
		}
		
		public static Dictionary<CardBoxStateType, ICardBoxState> Get(CardBoxCacheKey key)
		{
			if (mCacheTable.ContainsKey(key))
			{
				// On a miss a fresh empty dictionary is returned and not stored, so changes to it
				// are lost unless it is passed back through Set.
				return mCacheTable[key] ?? new Dictionary<CardBoxStateType, ICardBoxState>();
			}
			return new Dictionary<CardBoxStateType, ICardBoxState>();
		}
		
		public static void Set(CardBoxCacheKey key, Dictionary<CardBoxStateType, ICardBoxState> target)
		{
			// Passing null removes the entry, so the table never holds a null value.
			if (target == null)
			{
				Unset(key);
			}
			else
			{
				mCacheTable[key] = target;
			}
		}
		
		public static void Unset(CardBoxCacheKey key)
		{
			if (mCacheTable.ContainsKey(key)) mCacheTable.Remove(key);
		}
	}
}
