/*
 * Enumerates a List<T> through the non-generic IEnumerator, starting before the first element.
 * Current returns the element at the index, boxed as object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Models
{
	public class ListEnumerator<T> : IEnumerator
	{
		private List<T> mList;
		private int mIndex;

		public ListEnumerator(List<T> list)
		{
			this.mList = list;
			this.mIndex = -1;
		}

		public object Current
		{
			get
			{
				// Reading Current before the first MoveNext, or after MoveNext returns false,
				// indexes outside the list and throws.
				return this.mList[this.mIndex];
			}
		}

		public bool MoveNext()
		{
			if(this.mIndex < 0)
			{
				this.mIndex = 0;
			}
			else
			{
				this.mIndex++;
			}

			if(this.mIndex >= this.mList.Count)
			{
				return false;
			}

			return true;
		}

		public void Reset()
		{
			this.mIndex = -1;
		}
	}
}
