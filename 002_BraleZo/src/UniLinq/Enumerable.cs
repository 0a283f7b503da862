/*
 * Gives the UniLinq namespace its own query operators, so files that import only UniLinq get the
 * usual LINQ calls. Nearly every method passes its arguments straight to System.Linq.Enumerable,
 * and so keeps that method's laziness, exceptions and results. GroupBy rewraps each System.Linq
 * group as a Grouping. OrderBy builds an OrderedSequence, and ThenBy extends it through
 * IOrderedEnumerable.CreateOrderedEnumerable.
 */
using System;
using System.Collections.Generic;

namespace UniLinq
{
	/// <summary>
	/// A sorted sequence that further keys (ThenBy) can be added to; OrderedEnumerable implements it.
	/// </summary>
	public interface IOrderedEnumerable<TElement> : IEnumerable<TElement>
	{
		/// <summary>
		/// ThenBy reaches the sort only through this call, always passing a null comparer and
		/// descending false, so how a null comparer is handled rests with the implementing class.
		/// </summary>
		IOrderedEnumerable<TElement> CreateOrderedEnumerable<TKey> (Func<TElement, TKey> selector, IComparer<TKey> comparer, bool descending);
	}

	/// <summary>
	/// The query operators that files with "using UniLinq;" call. They work as LINQ does: most hand on to
	/// System.Linq.Enumerable; sorting and grouping give this namespace's own sequences.
	/// </summary>
	public static class Enumerable
	{
		/// <summary>
		/// As in System.Linq, this throws ArgumentOutOfRangeException when count is negative or
		/// when start + count - 1 passes int.MaxValue.
		/// </summary>
		public static IEnumerable<int> Range (int start, int count)
		{
			return System.Linq.Enumerable.Range (start, count);
		}

		public static IEnumerable<TSource> Where<TSource> (this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.Where (source, predicate);
		}

		public static IEnumerable<TResult> Select<TSource, TResult> (this IEnumerable<TSource> source, Func<TSource, TResult> selector)
		{
			return System.Linq.Enumerable.Select (source, selector);
		}

		public static IEnumerable<TResult> Select<TSource, TResult> (this IEnumerable<TSource> source, Func<TSource, int, TResult> selector)
		{
			// The selector also receives each element's position, counting from 0.
			return System.Linq.Enumerable.Select (source, selector);
		}

		public static IEnumerable<TResult> Cast<TResult> (this System.Collections.IEnumerable source)
		{
			return System.Linq.Enumerable.Cast<TResult> (source);
		}

		/// <summary>
		/// Runs at once and throws InvalidOperationException on an empty source; for a single
		/// element it returns that element without calling func.
		/// </summary>
		public static TSource Aggregate<TSource> (this IEnumerable<TSource> source, Func<TSource, TSource, TSource> func)
		{
			return System.Linq.Enumerable.Aggregate (source, func);
		}

		public static IEnumerable<TSource> Distinct<TSource> (this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Distinct (source);
		}

		public static IEnumerable<TSource> Distinct<TSource> (this IEnumerable<TSource> source, IEqualityComparer<TSource> comparer)
		{
			return System.Linq.Enumerable.Distinct (source, comparer);
		}

		/// <summary>
		/// First, Last, Single, ElementAt and Max throw on an empty source, and Single also throws
		/// on more than one element; the OrDefault forms return default(TSource) instead.
		/// </summary>
		public static TSource First<TSource> (this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.First (source);
		}

		public static bool SequenceEqual<TSource> (this IEnumerable<TSource> first, IEnumerable<TSource> second)
		{
			return System.Linq.Enumerable.SequenceEqual (first, second);
		}

		public static IEnumerable<TSource> Reverse<TSource> (this IEnumerable<TSource> source)
		{
			// Buffers the whole source on first enumeration before it yields anything.
			return System.Linq.Enumerable.Reverse (source);
		}

		public static IEnumerable<TResult> SelectMany<TSource, TResult> (this IEnumerable<TSource> source, Func<TSource, IEnumerable<TResult>> selector)
		{
			return System.Linq.Enumerable.SelectMany (source, selector);
		}

		public static List<TSource> ToList<TSource> (this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.ToList (source);
		}

		public static TSource[] ToArray<TSource> (this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.ToArray (source);
		}

		public static Dictionary<TKey, TElement> ToDictionary<TSource, TKey, TElement> (this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector)
		{
			// Throws ArgumentException when two elements give the same key.
			return System.Linq.Enumerable.ToDictionary (source, keySelector, elementSelector);
		}

		public static bool Any<TSource> (this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Any (source);
		}

		public static bool Any<TSource> (this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.Any (source, predicate);
		}

		public static TSource FirstOrDefault<TSource> (this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.FirstOrDefault (source);
		}

		public static TSource FirstOrDefault<TSource> (this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.FirstOrDefault (source, predicate);
		}

		public static TSource Last<TSource> (this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Last (source);
		}

		public static TSource LastOrDefault<TSource> (this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.LastOrDefault (source);
		}

		public static TSource LastOrDefault<TSource> (this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.LastOrDefault (source, predicate);
		}

		public static TSource Single<TSource> (this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Single (source);
		}

		public static TSource ElementAt<TSource> (this IEnumerable<TSource> source, int index)
		{
			return System.Linq.Enumerable.ElementAt (source, index);
		}

		public static IEnumerable<TSource> Concat<TSource> (this IEnumerable<TSource> first, IEnumerable<TSource> second)
		{
			return System.Linq.Enumerable.Concat (first, second);
		}

		public static IEnumerable<TSource> Except<TSource> (this IEnumerable<TSource> first, IEnumerable<TSource> second)
		{
			// Yields the distinct elements of first that are not in second, in first's order.
			return System.Linq.Enumerable.Except (first, second);
		}

		public static int Count<TSource> (this IEnumerable<TSource> source)
		{
			return System.Linq.Enumerable.Count (source);
		}

		public static int Count<TSource> (this IEnumerable<TSource> source, Func<TSource, bool> predicate)
		{
			return System.Linq.Enumerable.Count (source, predicate);
		}

		public static int Sum (this IEnumerable<int> source)
		{
			// Adds in checked arithmetic, so a total past int.MaxValue throws OverflowException;
			// an empty source gives 0.
			return System.Linq.Enumerable.Sum (source);
		}

		public static int Max<TSource> (this IEnumerable<TSource> source, Func<TSource, int> selector)
		{
			return System.Linq.Enumerable.Max (source, selector);
		}

		public static IEnumerable<IGrouping<TKey, TSource>> GroupBy<TSource, TKey> (this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			// Because this is an iterator, nothing runs until enumeration. A null source or
			// keySelector therefore throws then, not at the call. On the first MoveNext
			// System.Linq builds all the groups, in order of each key's first appearance.
			foreach (var group in System.Linq.Enumerable.GroupBy (source, keySelector))
				yield return new Grouping<TKey, TSource> (group.Key, group);
		}

		public static IOrderedEnumerable<TSource> OrderBy<TSource, TKey> (this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			// Sorting is left to OrderedSequence; OrderBy itself only records the source, the key
			// selector and the direction.
			return new OrderedSequence<TSource, TKey> (source, keySelector, null, SortDirection.Ascending);
		}

		public static IOrderedEnumerable<TSource> ThenBy<TSource, TKey> (this IOrderedEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			// Works on any IOrderedEnumerable, so ThenBy calls can follow OrderBy and each other.
			return source.CreateOrderedEnumerable (keySelector, null, false);
		}
	}
}
