using System.Collections;
using System.Collections.Generic;

namespace UniLinq
{
	// Used by the group-by implementation to hold a grouping from key to elements.
	internal class Grouping<K, T> : IGrouping<K, T>, IEnumerable, IEnumerable<T>
	{
		K key;
		IEnumerable<T> group;

		/// <summary>
		/// Keeps a reference to the sequence, not a copy, so a lazy source runs again on every
		/// enumeration of the group.
		/// </summary>
		public Grouping (K key, IEnumerable<T> group)
		{
			this.group = group;
			this.key = key;
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return group.GetEnumerator ();
		}

		public K Key {
			get { return key; }
			set { key = value; }
		}

		public IEnumerator<T> GetEnumerator ()
		{
			return group.GetEnumerator ();
		}
	}
}
