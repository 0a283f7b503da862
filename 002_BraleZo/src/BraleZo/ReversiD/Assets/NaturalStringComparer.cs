/*
 * Orders strings naturally by splitting them into alternating text and number pieces, comparing
 * text as strings and numbers by value. Text sits at even indexes and digit runs at odd indexes,
 * so the loop advances two indexes per pass. The object overload compares ToString results and the
 * AudioResourceSetting overload compares names, so all three give the same order. A null string
 * sorts before any non-null string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Assets {

    /// <summary>
    /// 「aaa1, aaa2, aaa30, bbb4」という文字列リソースを、数値部を優先して昇順に並べ替えるComparer。
    /// つまり「aaa1 ＜ aaa2 ＜ aaa30 ＜ bbb4」という結果になる。
    /// このクラスをAudioResourceType.csのSortにて使用する。
    /// </summary>
    public class NaturalStringComparer : IComparer, IComparer<string>, IComparer<AudioResourceSetting>
    {
        public int Compare( string x, string y )
        {
            if( x == null )
            {
                if( y == null )
                {
                    return 0;
                }
                return -1;
            }
            if( y == null )
            {
                return 1;
            }
            // The capture group keeps the digits in the Split result, while the surrounding
            // whitespace is consumed. So "aaa 1" and "aaa1" both split into "aaa", "1", "".
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex( @"\s*([0-9]+)\s*" );
            string[] xs = regex.Split( x ); // 結果 { "aaa", "1", "" }
            string[] ys = regex.Split( y ); // 結果 { "bbb", "30", "" }
            // Only pieces present in both strings are compared. Any leftover is settled by the
            // length rules at the end.
            int length = Mathf.Min( xs.Length, ys.Length );
            int textLengthDifference = 0;
            for( int i = 0; i < length; i++ )
            {
                string xstr = xs[ i ];
                string ystr = ys[ i ];
                // 「aaa」と「bbb」の比較
                int result = string.Compare( xstr, ystr );
                if( result != 0 )
                    return result;
                // 数値部分があるなら、数値で比較
                i++;
                if( length <= i )
                    break;
                xstr = xs[ i ];
                ystr = ys[ i ];
                double xlen, ylen;
                // Digit runs always parse, so the else branch is reached only in unusual cases.
                // Parsing as double avoids int overflow on long digit runs.
                if( double.TryParse( xstr, out xlen )
                    && double.TryParse( ystr, out ylen ) )
                {
                    // 数値として「1」と「30」を比較して昇順を保証
                    if( xlen != ylen )
                        return xlen.CompareTo( ylen );
                    // 同じ値で桁数が違う場合は、桁数が短い方を小さい値として扱う
                    if( textLengthDifference == 0 )
                        textLengthDifference = xstr.Length - ystr.Length;
                }
                else
                {
                    // 数値ではなかったので、数値比較をせずに文字列比較して返却する。
                    return string.Compare( xstr, ystr );
                }
            }
            // Equal values written with different digits are decided by the first such difference.
            // For example, "a01" and "a1" are both 1, and 3-2... the difference is 1, so "a01"
            // sorts after "a1".
            if( textLengthDifference != 0 )
                return textLengthDifference;
            // Reached when every compared piece is equal. For example, "a 1" and "a1" split the
            // same way, so the result is 3-2 = 1 and the spaced form sorts after.
            return x.Length - y.Length;
        }

        public int Compare( object x, object y )
        {
            // Both arguments are converted with ToString, so they must be non-null.
            return Compare( x.ToString(), y.ToString() );
        }

        public int Compare( AudioResourceSetting x, AudioResourceSetting y )
        {
            // Settings are ordered by their name field alone.
            return Compare( x.name, y.name );
        }
    }
}
