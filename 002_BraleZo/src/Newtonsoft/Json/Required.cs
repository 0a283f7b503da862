namespace Newtonsoft.Json
{
	/// <summary>
	/// Specifies the state of the reader.
	/// </summary>
	public enum Required
	{
		/// <summary>
		/// Indicates that the property is not required. The default state.
		/// </summary>
		Default = 0,
		/// <summary>
		/// Indicates that the property must be defined in JSON but can be a null value.
		/// </summary>
		AllowNull = 1,
		/// <summary>
		/// Indicates that the property must be defined in JSON and cannot be a null value.
		/// </summary>
		Always = 2
	}
}
