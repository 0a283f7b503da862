/*
 * Small string helpers: parsing a string as a boolean flag and stripping line-break characters.
 */
namespace Ixdalor.Core.Base.Util
{
    /// <summary>
    /// String util.
    /// </summary>
    public class StringUtil
    {
        /// <summary>
        /// Trues the value.
        /// </summary>
        /// <returns><c>true</c>, if value is true string<c>false</c> otherwise.</returns>
        /// <param name="value">Value.</param>
        public static bool True(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // Case-insensitive, so "TRUE" and "1" are true, while " true" with a space or "yes" is
            // false.
            value = value.ToLower();
            return value == "1" || value == "true";
        }

        /// <summary>
        /// Removes the newline.
        /// </summary>
        /// <returns>The newline.</returns>
        /// <param name="destStr">destStr.</param>
        public static string RemoveNewline(string destStr)
        {
            if (string.IsNullOrEmpty(destStr))
            {
                // Empty input gives null, not an empty string. "a\r\nb" becomes "ab".
                return null;
            }

            destStr = destStr.Replace("\n", string.Empty).Replace("\r", string.Empty);
            return destStr;
        }
    }
}
