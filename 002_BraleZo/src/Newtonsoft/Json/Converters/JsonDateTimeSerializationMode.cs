namespace Newtonsoft.Json.Converters
{
	/// <summary>
	/// Specifies how dates are formatted when writing JSON text.
	/// </summary>
	public enum JsonDateTimeSerializationMode
	{
		/// <summary>
		/// Dates are written in the ISO 8601 format with <see cref="DateTimeKind"/> set to Local e.g. "2012-03-21T05:40Z".
		/// </summary>
		Local = 0,
		/// <summary>
		/// Dates are written in the ISO 8601 format with <see cref="DateTimeKind"/> set to Utc e.g. "2012-03-21T05:40Z" or "2012-03-01T06:00:00+05:30".
		/// </summary>
		Utc = 1,
		/// <summary>
		/// Dates are written in the ISO 8601 format with <see cref="DateTimeKind"/> set to Unspecified e.g. "2012-03-21T05:40Z".
		/// </summary>
		Unspecified = 2,
		/// <summary>
		/// Dates are written in the ISO 8601 format e.g. "2012-03-21T05:40Z".
		/// </summary>
		RoundtripKind = 3
	}
}
