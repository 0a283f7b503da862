using System.Globalization;
using SimpleJSON;

/// <summary>
/// Helpers that read a JSON field and fall back to a caller-given value when the key is absent.
/// </summary>
public class SimpleJSONUtils
{
    public SimpleJSONUtils()
    {
    }

    /// <summary>
    /// Returns nullValue when the key is missing, otherwise the node's string value.
    /// </summary>
    public static string GetStringByJSONNode(JSONNode json, string key, string nullValue)
    {
        return ((json[key] != null) ? json[key].Value : nullValue);
    }

    /// <summary>
    /// Returns nullValue when the key is missing. A present but non-numeric value converts through
    /// SimpleJSON's AsInt rather than falling back.
    /// </summary>
    public static int GetIntByJSONNode(JSONNode json, string key, int nullValue)
    {
        return ((json[key] != null) ? json[key].AsInt : nullValue);
    }

    /// <summary>
    /// Reads the field as a string and parses it with the invariant culture. The default goes through
    /// ToString and float.Parse, so 1.5f round-trips to 1.5 on any culture. A present non-numeric
    /// value makes float.Parse throw FormatException.
    /// </summary>
    public static float GetFloatByJSONNode(JSONNode json, string key, float nullValue)
    {
        return float.Parse(SimpleJSONUtils.GetStringByJSONNode(json, key, nullValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
    }
}
