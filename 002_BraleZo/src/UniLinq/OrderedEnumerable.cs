/*
 * Implements deferred, stable multi-key ordering for UniLinq. Each OrderedSequence holds one key
 * selector and a link to the ordering it refines. When the sequence is enumerated, that chain
 * becomes nested SortContext objects with the first key outermost. QuickSort copies the source to
 * an array, computes each key once per element, sorts an index array through those contexts, and
 * yields the elements in that index order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniLinq {

	internal abstract class OrderedEnumerable<TElement> : IOrderedEnumerable<TElement> {

		IEnumerable<TElement> source;

		public abstract SortContext<TElement> CreateContext (SortContext<TElement> current);
		protected abstract IEnumerable<TElement> Sort (IEnumerable<TElement> source);

		protected OrderedEnumerable (IEnumerable<TElement> source)
		{
			this.source = source;
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}

		public virtual IEnumerator<TElement> GetEnumerator ()
		{
			// Sorting is deferred until enumeration and is repeated for each new enumerator.
			return Sort (source).GetEnumerator ();
		}

		public IOrderedEnumerable<TElement> CreateOrderedEnumerable<TKey> (Func<TElement, TKey> selector, IComparer<TKey> comparer, bool descending)
		{
			// Passes this as the parent together with the original unsorted source, so a then-by
			// chain still sorts only once, over all of its keys together.
			return new OrderedSequence<TElement, TKey> (this, source, selector, comparer, descending ? SortDirection.Descending : SortDirection.Ascending);
		}
	}

	internal class OrderedSequence<TElement, TKey> : OrderedEnumerable<TElement> {

		OrderedEnumerable<TElement> parent;
		Func<TElement, TKey> selector;
		IComparer<TKey> comparer;
		SortDirection direction;

		internal OrderedSequence (IEnumerable<TElement> source, Func<TElement, TKey> key_selector, IComparer<TKey> comparer, SortDirection direction)
			: base (source)
		{
			this.selector = key_selector;
			// A null comparer falls back to the default comparer for TKey.
			this.comparer = comparer ?? Comparer<TKey>.Default;
			this.direction = direction;
		}

		internal OrderedSequence (OrderedEnumerable<TElement> parent, IEnumerable<TElement> source, Func<TElement, TKey> keySelector, IComparer<TKey> comparer, SortDirection direction)
			: this (source, keySelector, comparer, direction)
		{
			this.parent = parent;
		}

		public override IEnumerator<TElement> GetEnumerator ()
		{
			return base.GetEnumerator ();
		}

		public override SortContext<TElement> CreateContext (SortContext<TElement> current)
		{
			// This is first called with null on the last key in the chain. Each parent then wraps
			// the context built so far as its child, so for OrderBy(a).ThenBy(b) the a-context
			// compares first and passes ties to the b-context.
			SortContext<TElement> context = new SortSequenceContext<TElement, TKey> (selector, comparer, direction, current);
			if (parent != null)
				return parent.CreateContext (context);

			return context;
		}

		protected override IEnumerable<TElement> Sort (IEnumerable<TElement> source)
		{
			return QuickSort<TElement>.Sort (source, CreateContext (null));
		}
	}

	//
	// This is mono's QuickSort embedded in a class, the advantage of this
	// is that we can create a copy and operate on that, which is what OrderedEnumerable
	// needs
	//
	internal class QuickSort<TElement>
	{
		TElement[] elements;
		int[] indexes;
		SortContext<TElement> context;

		QuickSort (IEnumerable<TElement> source, SortContext<TElement> context)
		{
			var temp = new List<TElement> ();
			foreach (TElement e in source)
				temp.Add (e);

			elements = temp.ToArray ();
			indexes = CreateIndexes (elements.Length);
			this.context = context;
		}

		static int [] CreateIndexes (int length)
		{
			int [] indexes = new int [length];
			for (int i = 0; i < length; ++i)
				indexes [i] = i;
			return indexes;
		}

		void PerformSort ()
		{
			// With zero or one element there is nothing to sort, so the key selectors are never
			// called.
			if (elements.Length <= 1)
				return;

			context.Initialize (elements);
			// Sorts positions rather than elements; the context compares the precomputed keys
			// stored at those positions.
			Array.Sort (indexes, context);
		}

		/// <summary>
		/// As an iterator method, the copy and the sort run only when the first element is
		/// requested.
		/// </summary>
		public static IEnumerable<TElement> Sort (IEnumerable<TElement> source, SortContext<TElement> context)
		{
			// Off to a new class so that side-effects in
			// TElement[] elements can be resolved by the GC
			var sorter = new QuickSort<TElement> (source, context);
			sorter.PerformSort ();

			for (int i = 0; i < sorter.elements.Length; ++i)
				yield return sorter.elements [sorter.indexes [i]];
		}
	}

	internal abstract class SortContext<TElement> : IComparer<int>
	{
		protected SortDirection direction;
		protected SortContext<TElement> child_context;

		public abstract void Initialize (TElement[] elements);
		public abstract int Compare (int first_index, int second_index);

		protected SortContext (SortDirection direction, SortContext<TElement> child_context)
		{
			this.direction = direction;
			this.child_context = child_context;
		}
	}

	internal class SortSequenceContext<TElement, TKey> : SortContext<TElement>
	{
		Func<TElement, TKey> selector;
		IComparer<TKey> comparer;
		TKey [] keys;

		public SortSequenceContext (Func<TElement, TKey> selector, IComparer<TKey> comparer, SortDirection direction, SortContext<TElement> child_context)
			: base (direction, child_context)
		{
			this.selector = selector;
			this.comparer = comparer;
		}

		public override void Initialize (TElement [] elements)
		{
			// Each nested context precomputes its own keys, so every selector runs once per
			// element.
			if (child_context != null)
				child_context.Initialize (elements);

			keys = new TKey [elements.Length];
			for (int i = 0; i < keys.Length; ++i)
				keys [i] = selector (elements [i]);
		}

		public override int Compare (int first_index, int second_index)
		{
			int diff = comparer.Compare (keys [first_index], keys [second_index]);
			if (diff == 0) {
				if (child_context != null)
					return child_context.Compare (first_index, second_index);
				
				// Ties on every key fall back to the original position. The descending case flips
				// this difference, and the negation below flips it back: indexes 2 and 5 give 3,
				// which is returned as -3, so element 2 stays first and the sort stays stable.
				diff = direction == SortDirection.Descending ? second_index - first_index : first_index - second_index;
			}

			return direction == SortDirection.Descending ? -diff : diff;
		}
	}
}
