/*
 * AES helpers built on RijndaelManaged with a key taken as the UTF-8 bytes of a string. Every
 * encryption generates a fresh IV and puts it before the ciphertext, as 32 hex characters in the
 * string form or as 16 raw bytes in the byte form. The matching decryptors split that IV off again
 * before decrypting, so string output must go back through DecryptStringFromBytes and byte output
 * through DecryptBytesFromBytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BraleZo.ReversiD.Services
{
    public static class AES
    {
        public static byte[] FromHexString(string str)
        {
            // 半分の長さのバイト配列になる
            var bytesLength = str.Length / 2;
            var bytes = new byte[bytesLength];

            for( var i = 0 ; i < bytesLength ; i++ )
            {
                // 2文字(4bit*2)ずつ取りだして、1バイトに変換していく
                bytes[i] = Convert.ToByte( str.Substring( i * 2, 2 ), 16 );
            }
            return bytes;
        }

        // バイト配列を16進文字列に変換
        public static string ToHexString(byte[] bytes)
        {
            var sb = new StringBuilder();
            var length = bytes.Length;

            for (var i = 0; i < length; i++)
            {
                // Lowercase with two digits per byte, so 10 becomes "0a".
                sb.Append(bytes[i].ToString("x2"));
            }
            return sb.ToString();
        }

        // 暗号化(16進文字列で戻る)
        public static string EncryptStringToBytes(string key, string plainText)
        {
            // Both null and empty plaintext are rejected with ArgumentNullException.
            if (plainText == null || plainText.Length <= 0)
            {
                throw new ArgumentNullException("plainText");
            }
            
            string encValue;
            using (var rijndael = new RijndaelManaged())
            {
                // The key string must encode to 16, 24 or 32 bytes; any other length throws when
                // assigned.
                rijndael.Key = Encoding.UTF8.GetBytes(key);
                rijndael.GenerateIV();

                byte[] encrypted;
                using (var encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV))
                using (var msEncrypt = new MemoryStream())
                using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    // Disposing the writer also disposes the CryptoStream, which writes the padded
                    // final block; ToArray must come after that or the last block is missing.
                    using (var swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(plainText);
                    }
                    encrypted = msEncrypt.ToArray();
                }
                
                // Example: a 16-byte IV becomes 32 hex characters, followed by the ciphertext hex,
                // whose length is a multiple of 32 under the default PKCS7 padding.
                encValue = ToHexString(rijndael.IV) + ToHexString(encrypted);
            }
            return encValue;
        }

        // 復号化
        public static string DecryptStringFromBytes(string key, string cText)
        {
            // The first 32 hex characters are the IV written by EncryptStringToBytes; the rest is
            // ciphertext.
            var iv = FromHexString(cText.Substring(0, 32));
            var cipher = FromHexString(cText.Substring(32)); 
            
            string plainText;
            
            using (var rijndael = new RijndaelManaged())
            {
                rijndael.Key = Encoding.UTF8.GetBytes(key);
                rijndael.IV = iv; 

                using (var decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV))
                using (var msDecrypt = new MemoryStream(cipher))
                using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (var srDecrypt = new StreamReader(csDecrypt))
                {
                    plainText = srDecrypt.ReadToEnd();
                }
            }
            
            return plainText;
        }

        // 復号化
        public static byte[] DecryptBytesFromBytes(string key, byte[] cOriginal)
        {
            var iv = new byte[16];

            // AES Blockサイズの128bit整数倍のみ復号可能
            Array.Copy(cOriginal, iv, 16);
            var bLargeIv = new byte[cOriginal.Length - 16];
            Array.Copy(cOriginal, 16, bLargeIv, 0, cOriginal.Length - 16);
            // The buffer starts at 1024 bytes and grows by 1024 after every read, so there is
            // always room for the next chunk at copyPoint.
            var dataBytes = new byte[1024];
            var copyPoint = 0;
            
            using (var rijndael = new RijndaelManaged())
            {
                rijndael.Key = Encoding.UTF8.GetBytes(key);
                rijndael.IV = iv; 

                using (var decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV))
                using (var msDecrypt = new MemoryStream(bLargeIv))
                using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (var srDecrypt = new BinaryReader(csDecrypt))
                {
                    var readBytes = srDecrypt.ReadBytes(1024);
                    Array.Copy(readBytes, 0, dataBytes, copyPoint, readBytes.Length);

                    var temp = new byte[dataBytes.Length + 1024];
                    Array.Copy(dataBytes, temp, dataBytes.Length);
                    dataBytes = temp;
                    
                    copyPoint += readBytes.Length;

                    // 1024byteずつ読み取り、取り出せなくなるまでループ
                    while (readBytes.Length > 0)
                    {
                        readBytes = srDecrypt.ReadBytes(1024);
                        Array.Copy(readBytes, 0, dataBytes, copyPoint, readBytes.Length);

                        temp = new byte[dataBytes.Length + 1024];
                        Array.Copy(dataBytes, temp, dataBytes.Length);
                        dataBytes = temp;

                        copyPoint += readBytes.Length;
                    }
                }
            }
            
            // Trims the buffer to the bytes actually decrypted.
            Array.Resize(ref dataBytes, copyPoint);
            return dataBytes;
        }

        // 暗号化
        public static byte[] EncryptBytesToBytes(string key, byte[] original)
        {
            if (original == null || original.Length <= 0)
            {
                throw new ArgumentNullException("no original byte-data");
            }
            
            byte[] encValue;
            using (var rijndael = new RijndaelManaged())
            {
                rijndael.Key = Encoding.UTF8.GetBytes(key);
                rijndael.GenerateIV();

                byte[] encrypted;
                using (var encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV))
                using (var msEncrypt = new MemoryStream())
                using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    // BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix, so
                    // decryption returns exactly the original array.
                    using (var swEncrypt = new BinaryWriter(csEncrypt))
                    {
                        swEncrypt.Write(original);
                    }
                    encrypted = msEncrypt.ToArray();
                }

                // The layout is IV followed by ciphertext, which is what DecryptBytesFromBytes
                // expects.
                encValue = new byte[rijndael.IV.Length + encrypted.Length];
                Array.Copy(rijndael.IV, encValue, rijndael.IV.Length);
                Array.Copy(encrypted, 0, encValue, rijndael.IV.Length, encrypted.Length);
            }
            return encValue;
        }
    }
}    
