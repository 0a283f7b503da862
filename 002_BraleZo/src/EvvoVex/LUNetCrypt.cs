/*
 * Scrambles text symmetrically: it converts text to Base64 and back using a 256-entry permutation
 * table built from a key string. The constructor builds the table once through MakeKeyCode. encode
 * and decode both run Crypt, which steps a copy of that table to produce one keystream byte per
 * data byte and XORs the data with it. Every call starts from the same table, so decode(encode(s))
 * returns s for instances built with the same key.
 */
using System.Collections;
using System.Text;

///	<summary>
///	簡易暗号化クラス
///	C#専用
///	</summary>
namespace EvvoVex
{
	///	<summary>
	///	簡易暗号化クラス
	///	暗号化、複合化にコードテーブルによる変換をかける
	///	C#専用
	///	</summary>
	public class LUNetCrypt
	{
		///	<summary>
		///	コードテーブルのサイズ
		///	</summary>
		private static int KEYLENGTH = 256;

        /// <summary>
        /// Permutation of 0 to 255 held as boxed ints. It is written only by MakeKeyCode and read
        /// only by Crypt.
        /// </summary>
        private ArrayList keyCodes;

        ///	<summary>
		///	キー文字列からコードテーブルを生成するコンストラクタ
		///	</summary>
		///	<param name="key">キー文字列</param>
		public LUNetCrypt(string key)
		{
			MakeKeyCode(key);
		}

		///	<summary>
		///	文字列を暗号化する
		///	</summary>
		///	<param name="plain">暗号化したい文字列</param>
		///	<returns>暗号化された文字列</returns>
		public string encode(string plain)
		{
			byte[]	bPlain= Encoding.UTF8.GetBytes(plain);
			byte[] bCrypt = Crypt(bPlain);
			return System.Convert.ToBase64String(bCrypt);
		}

		///	<summary>
		///	暗号化された文字列を複合化する
		///	</summary>
		///	<param name="crypt">複合化したい文字列</param>
		///	<returns>複合化された文字列</returns>
		public string decode(string crypt)
		{
			byte[] bCrypt = System.Convert.FromBase64String(crypt);
			byte[] bPlain =  Crypt(bCrypt);
			return Encoding.UTF8.GetString(bPlain);
		}

		///	<summary>
		///	キー文字列からコードテーブルを生成する
		///	</summary>
		///	<param name="key">キー文字列</param>
		private void MakeKeyCode(string key)
		{
			int i, j;
			/** キー文字列からコードを生成 */
			string inputKey = key;
			ArrayList codes		= new ArrayList();
			ArrayList inputKeys	= new ArrayList();

			// The key must be non-empty. With keyLength 0, the i % keyLength below throws
			// DivideByZeroException.
			int keyLength = inputKey.Length;
			//inputKeyをArrayListに変更
			for(i = 0; i < KEYLENGTH; i++)
			{
				inputKeys.Add((int)inputKey[i % keyLength]);
				codes.Add(i);
			}

			j = i = 0;
			for(i = 0; i < KEYLENGTH; i++)
			{
				int codei		= (int)codes[i];
				int inputKeysi	= (int)inputKeys[i];
				// Worked example with key "ab": at i = 0, codes[0] is 0 and inputKeys[0] is 97, so
				// j becomes 97 and entries 0 and 97 swap.
				j = (j + codei + inputKeysi) % KEYLENGTH;

				codes[i] = codes[j];
				codes[j] = (int)codei;
			}

			keyCodes = codes;
		}

		///	<summary>
		///	暗号化、複合化アルゴリズム
		///	</summary>
		///	<param name="data">変換されるデータ</param>
		///	<returns>変換されたデータ</returns>
		private byte[] Crypt(byte[] data)
		{
			int i, j, k, size;
			// The stored table is copied so it never advances. Stepping keyCodes directly would
			// give a second call a different keystream, and decode would no longer invert encode.
			ArrayList codes = new ArrayList(keyCodes);
			size = data.Length;

			byte[] outPut	= new byte[size];
			data.CopyTo(outPut, 0);
			byte[] cryptData= new byte[size];
			
			j = i = k = 0;
			// Output has the same length as the input, and empty input gives an empty array.
			for(k = 0; k < size; k++)
			{
				i = (i + 1) % KEYLENGTH;
				int codesi = (int)codes[i];
				j = (j + codesi) % KEYLENGTH;

                object _obj = (object)codes[i];
				codes[i] = (int)codes[j];
                codes[j] = (int)_obj;

				int calc = ((int)codes[i] + (int)codes[j]) % KEYLENGTH;

				int outPutk = (int)outPut[k];
				int ccalc = (int)codes[calc];
				int calcData = outPutk ^ ccalc;

				cryptData[k] = (byte)calcData;
			}
			return cryptData;
		}
	}
}
