/*
 * Declares a sort direction whose default value is Ascending, and a grouping of elements under one
 * key.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;

namespace UniLinq
{
	internal enum SortDirection
	{
		Ascending,
		Descending
	}

	public interface IGrouping<TKey, TElement> : IEnumerable, IEnumerable<TElement>
	{
		TKey Key { get; }
	}
}
