/*
 * Helpers that hash a string's UTF-8 bytes with SHA-1 and return the 20-byte digest as Base64 or
 * as lowercase hex. Runtime.GetHashDeviceId uses the hex form.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Ixdalor.Core.Base.Util
{
    /// <summary>
    /// SHA1 util.
    /// </summary>
    public class SHA1Util
    {
        /// <summary>
        /// Gets the SHA1B ase64 hash.
        /// </summary>
        /// <returns>Base64 hash.</returns>
        /// <param name="str">String.</param>
        public static string GetSHA1Base64(string str)
        {
            SHA1CryptoServiceProvider cryptoTransformSHA1 = new SHA1CryptoServiceProvider();
            string hash = string.Empty;

            if (str != null)
            {
                // A null input gives an empty string instead of a hash; a 20-byte digest encodes
                // to 28 Base64 characters.
                hash = Convert.ToBase64String(cryptoTransformSHA1.ComputeHash(Encoding.UTF8.GetBytes(str)));
            }
            return hash.Trim();
        }

        public static string GetSHA1Hex(string str)
        {
            // Unlike GetSHA1Base64, a null input is not guarded here.
            var bytes = System.Text.Encoding.UTF8.GetBytes(str);
            SHA1CryptoServiceProvider cryptoTransformSHA1 = new SHA1CryptoServiceProvider();
            var hashBytes = cryptoTransformSHA1.ComputeHash(bytes);
            return HexStringFromBytes(hashBytes);
        }

        public static string HexStringFromBytes(byte[] bytes)
        {
            var sb = new System.Text.StringBuilder();
            foreach (byte b in bytes)
            {
                // "x2" pads each byte to two lowercase digits, for example 10 becomes "0a", so 20
                // bytes always give 40 characters.
                var hex = b.ToString("x2");
                sb.Append(hex);
            }
            return sb.ToString();
        }
    }
}
