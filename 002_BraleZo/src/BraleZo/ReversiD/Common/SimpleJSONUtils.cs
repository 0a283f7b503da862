/*
 * Converts a SimpleJSON node's string value to T, falling back to the given default on a null node
 * or value, an undefined enum name, or a conversion that throws.
 */
using SimpleJSON;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Common
{
  public static class SimpleJSONUtils
  {
		public static T ToValue<T>(this JSONNode json, T fallThrow)
		{
			if (json == null) return fallThrow;

			var value = json.Value;
			if (value == null) return fallThrow;

			var explictType = typeof(T);
			if (explictType.IsEnum)
			{
				// The name check is case-sensitive, so only enum members named in upper case can
				// ever match the uppercased text.
				if (Enum.IsDefined(explictType, value.ToUpper()))
					return (T)Enum.Parse(typeof(T), value.ToUpper());
				return fallThrow;
			}

			T result;
			try
			{
				result = (T)Convert.ChangeType(value, explictType);
			}
			catch
			{
				Debug.LogError(string.Format("{0} can't cast to {1}", value, explictType));
				result = fallThrow;
			}

			return result;
		}
  }
}
