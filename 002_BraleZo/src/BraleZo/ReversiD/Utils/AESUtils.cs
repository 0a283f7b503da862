using System.Text;

using BraleZo.ReversiD.Services;

using UnityEngine;

namespace BraleZo.ReversiD.Utils
{

	public class AESUtils
	{
		// The key that the game and its server share, from the environment variable REVERSID_AES_KEY
		// (16, 24 or 32 characters); the placeholder below is no valid AES key.
		static readonly string AES_KEY = System.Environment.GetEnvironmentVariable("REVERSID_AES_KEY") ?? "YOUR_AES_KEY";

		public AESUtils()
		{
		}

		/// <summary>
		/// 文字列型データを圧縮+AESで暗号化
		/// </summary>
		/// <returns>暗号化結果を16進化して返す</returns>
		/// <param name="data">入力文字列.暗号化結果で上書きする</param>
		public static void ToZipAndEncode(ref string data)
		{
			//AES化
			byte[] inData = Encoding.UTF8.GetBytes(data);
			
			byte[] encTgt = new byte[0];
			bool isZipEnable = lzip.compressBuffer(inData, ref encTgt, 9);

			if(!isZipEnable)
			{
				Debug.LogError("Zip error");
				//暗号化対象を圧縮しなかったデータに戻して暗号化対象とする
				byte[] encData = AES.EncryptBytesToBytes(AES_KEY, inData);
				
				string hexEncData = AES.ToHexString(encData);
				data = hexEncData;
			}else{
				var encData	= AES.EncryptBytesToBytes(AES_KEY, encTgt);
				var hexEncData = AES.ToHexString(encData);
				data = hexEncData;
			}
		}

		/// <summary>
		/// データを復号して解凍
		/// </summary>
		public static void ToDecodeAndUnzip(ref string data)
		{
			//復号化用バイナリに変換
			byte[] binEnc = AES.FromHexString(data);
			//復号
			byte[] binDec = AES.DecryptBytesFromBytes(AES_KEY, binEnc);

			byte[] decTgt = new byte[0];
			bool isUzipEnable = lzip.decompressBuffer(binDec, ref decTgt);
			
			if(!isUzipEnable)
			{
				Debug.LogError("Unzip error");
			}
			
			var str = Encoding.UTF8.GetString(decTgt);
			
			data = str;
		}
	}

}
