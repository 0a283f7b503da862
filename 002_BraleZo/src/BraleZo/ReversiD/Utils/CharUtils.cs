/*
 * Classifies characters as Latin letters or digits, optionally including their full-width forms,
 * and estimates a display width for a string.
 */
namespace BraleZo.ReversiD.Utils
{

	public class CharUtils
	{

		public CharUtils()
		{
		}
	
		public static bool IsAlphabet(char c, bool ignoreZenkaku) {
			bool isAlphabet = 'A' <= c && c <= 'Z'
				|| 'a' <= c && c <= 'z'
				;
			// When ignoreZenkaku is true, only the ASCII ranges count.
			if (ignoreZenkaku) {
				return isAlphabet;
			}
			return isAlphabet
				|| 'Ａ' <= c && c <= 'Ｚ'
				|| 'ａ' <= c && c <= 'ｚ'
				;
		}
		
		public static bool IsNumber(char c, bool ignoreZenkaku) {
			bool isNumber	= '0' <= c && c <= '9';
			if (ignoreZenkaku) {
				return isNumber;
			}
			return isNumber
				|| '０' <= c && c <= '９'
				;
		}
		
		/// <summary>
		/// USテキスト幅取得.
		/// (DialogAdjustableParam.TextWidth)
		/// </summary>
		/// <returns>The text width.</returns>
		/// <param name="text">Text.</param>
		public static float GetTextWidth(string text)
		{
			float textWidth = 0;
			
			for(int i = 0; i < text.Length; i ++ ){
				// Characters above 255 count 2, other letters and digits 1.4, and the rest 1, so
				// "ab 1" measures 5.2.
				if (text[i] > 255) {
					//日本語
					textWidth += 2f;
				}else if (char.IsLetterOrDigit(text[i])) {
					//英数字
					textWidth += 1.4f;
				}else{
					//空白など
					textWidth += 1f;
				}
			}
			
			return textWidth;
		}
	}

}
