/*
 * Wraps Json.NET with fixed settings so objects round-trip through strings with their runtime
 * types, and offers float and double equality checks that compare values after rounding to fixed
 * decimals.
 */
using Newtonsoft.Json;
using UnityEngine;

public static class ReversidUtils
{
    private static JsonSerializerSettings serializeSetting;
    private static JsonSerializerSettings deserializeSetting;

    static ReversidUtils()
    {
        // Writing $id/$ref and $type metadata lets shared references and concrete types be
        // restored; null and default-valued members are omitted, so on reading they keep whatever
        // the created object holds.
        serializeSetting = new JsonSerializerSettings()
        {
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            TypeNameHandling = TypeNameHandling.All,
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore
        };

        deserializeSetting = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.All,
        };
    }

    /// <summary>
    /// シリアライズ.
    /// string型にシリアライズする.
    /// </summary>
    /// <returns>The serialize.</returns>
    /// <param name="o">O.</param>
    public static string Serialize(object o)
    {
        return JsonConvert.SerializeObject(o,Formatting.None,serializeSetting);
    }

    /// <summary>
    /// Des the serialize.
    /// </summary>
    /// <param name="serialized">Serialized.</param>
    public static T DeSerialize<T>(string serialized)
    {
        return JsonConvert.DeserializeObject<T>(serialized, deserializeSetting);
    }



    /// <summary>
    /// floatの比較（小数点２桁まで考慮して比較：たいていこれで済むはず）
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public static bool IsEqualsFloat(this float a, float b)
    {
        // Compares rounded hundredths, not a tolerance: 1.234 and 1.2349 both give 123 and match,
        // but 1.234 and 1.236 give 123 and 124 and differ.
        return (Mathf.RoundToInt(a * 100) == Mathf.RoundToInt(b * 100));
    }


    /// <summary>
    /// ほぼ見た目に影響しない様な状態のfloatを比較する（小数点３桁まで考慮して比較）
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public static bool IsEqualsFloat2(float a, float b)
    {
        return (Mathf.RoundToInt(a * 1000) == Mathf.RoundToInt(b * 1000));
    }


    /// <summary>
    /// doubleの比較（floatに変換して比較）.
    /// </summary>
    /// <param name="a">A.</param>
    /// <param name="b">B.</param>
    public static bool IsEqualsDouble(this double a, double b)
    {
        // Casts to float first, so the doubles are compared at float precision and to hundredths.
        return IsEqualsFloat((float)a, (float)b);
    }
}
