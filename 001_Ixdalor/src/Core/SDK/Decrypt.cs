/*
 * Turns the Base64 verifier string from the app config into plain text with AES, using a key and
 * IV rebuilt from the two integer tables. DecryptVerifier decodes the Base64, rebuilds both tables
 * through DecodeBytes and hands everything to DecrypteAESFromBytes, wrapping any failure in one
 * exception.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Ixdalor.Core.SDK
{
    class Decrypt
    {
        private static int[] obfuscatedKeyBytes = new int[32];
        private static int[] obfuscatedIvBytes = new int[16];
        public static string DecryptVerifier(string verifier)
        {
            try
            {
                byte[] encrypt = Convert.FromBase64String(verifier);
                string text = DecrypteAESFromBytes(encrypt, DecodeBytes(obfuscatedKeyBytes), DecodeBytes(obfuscatedIvBytes));
                return text;
            }
            catch (Exception e)
            {
                // Base64 format errors, padding or key errors and the argument checks all surface
                // here as this single exception, with the cause kept as the inner exception.
                throw new Exception("verifier is Invalid.", e);
            }
        }

        private static byte[] DecodeBytes(int[] src)
        {
            byte[] decodedData = new byte[src.Length];

            for (int i = 0; i < src.Length; i++)
            {
                // Addition binds tighter than XOR, so each entry is XORed with 80 plus its index
                // and then cut to its low byte; for input {81, 83} the output is {1, 2}.
                decodedData[i] = (byte)(src[i] ^ 80+i);
            }
            return decodedData;
        }

        public static string DecrypteAESFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Empty arrays are rejected with the same ArgumentNullException as null ones.
            if (cipherText == null || cipherText.Length <= 0)
                throw new ArgumentNullException("cipherText");
            if (Key == null || Key.Length <= 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length <= 0)
                throw new ArgumentNullException("IV");

            string outText = null;
            // RijndaelManaged defaults to a 128-bit block, CBC mode and PKCS7 padding, so the IV
            // must be 16 bytes. The plaintext is read by a StreamReader, which decodes UTF-8 by
            // default.
            using (RijndaelManaged aesAlg = new RijndaelManaged())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            outText = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            return outText;
        }
    }
}
