using System;

namespace Newtonsoft.Json
{
	/// <summary>
	/// Specifies type name handling options for the <see cref="JsonSerializer"/>.
	/// </summary>
	[Flags]
	public enum TypeNameHandling
	{
		/// <summary>
		/// Do not include the .NET type name when serializing types.
		/// </summary>
		None = 0,
		/// <summary>
		/// Include the .NET type name when serializing into a JSON object structure.
		/// </summary>
		Objects = 1,
		/// <summary>
		/// Include the .NET type name when serializing into a JSON array structure.
		/// </summary>
		Arrays = 2,
		/// <summary>
		/// Always include the .NET type name when serializing.
		/// </summary>
		All = Objects | Arrays,
		/// <summary>
		/// Include the .NET type name when the type of the object being serialized is not the same as its declared type.
		/// Note that this doesn't include the root serialized object by default.
		/// </summary>
		Auto = 4
	}
}
