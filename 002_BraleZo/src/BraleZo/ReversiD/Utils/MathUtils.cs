/*
 * Provides numeric helpers: weighted random choice, vector interpolation, a signed planar angle,
 * spring velocity steps, a quadratic Bezier, easing curves and a decimal digit count.
 * GetBoolWithWeight builds a two-entry integer percentage table and hands it to GetRandomIndex,
 * which draws with UnityEngine.Random. The other methods are pure functions of their arguments.
 */
using System;
using UniLinq;
using UnityEngine;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Utils
{
    public static class MathUtils
    {
        /// <summary>
        /// 引数weightは0 ～ 1 の範囲で指定してください
        ///
        /// そのweightの確率でtrueが返ってきます
        ///
        /// </summary>
        /// <returns></returns>
        public static bool GetBoolWithWeight(float weight)
        {
            // A weight of 1 or more is always true, and a negative weight is always false; exactly
            // 0 goes through the table below.
            if(weight >= 1.0f)
            {
                // 確実にtrue
                return true;

            }
            else if(weight < 0.0f)
            {
                // 確実にfalse
                return false;

            }
            else
            {
                List<WeightDataObject> list = new List<WeightDataObject>();
                list.Add(new WeightDataObject(true, weight));
                list.Add(new WeightDataObject(false, 1 - weight));

                // Weights become whole percentages by truncation; for example, 0.333 gives [33,
                // 66] (66.7 truncated), so true comes out 33 times in 99. A weight of 0 gives [0,
                // 100], which always yields false.
                int[] weightTable = list.Select(x => (int)(x.Weight * 100)).ToArray();

                int index = GetRandomIndex(weightTable);

                return list[index].Result;
            }
        }

        /// <summary>
        /// ウエイトの重みに応じたインデックスを返します
        /// </summary>
        /// <returns>The random index.</returns>
        /// <param name="weightTable">Weight table.</param>
        public static int GetRandomIndex(params int[] weightTable)
        {
            // Negative weights count as 0, so they can never be chosen.
            int[] filtered = weightTable
                .Select(weight => (weight >= 0) ? weight : 0).ToArray(); // 負の値は0に
            int totalWeight = filtered.Sum(); // 総和を求める

            // The int overload of Random.Range excludes its maximum, so the draw is 1..total
            // inclusive. If the table is empty or every weight is 0, the draw is 1, nothing
            // matches, and -1 is returned.
            int rand = UnityEngine.Random.Range(1, totalWeight + 1); // 1～総和の範囲の乱数

            // ウエイトから合致するインデックスを返します
            int index = -1;
            // This walks the cumulative ranges; for example, with [33, 66] and a draw of 50: 33 <
            // 50 leaves 17, then 66 ≥ 17 gives index 1.
            for (int i = 0; i < filtered.Length; i++) {
                if (filtered[i] >= rand) {
                    index = i;
                    break; // 合致したらやめる
                }

                rand -= filtered[i];
            }

            return index;
        }

        /// <summary>
        /// Vector3の線形補間
        /// </summary>
        /// <param name="from">from</param>
        /// <param name="to">to</param>
        /// <param name="t">time</param>
        public static Vector3 Vector3Lerp(this Vector3 from, Vector3 to, float t)
        {
            Vector3 dist = to - from;
            // t is not clamped, so values outside 0..1 extrapolate past from or to.
            return dist * t + from;
        }

        /// <summary>
        /// ２つのベクトル間の角度を求める
        /// </summary>
        /// <param name="v1">V1.</param>
        /// <param name="v2">V2.</param>
        public static float AngleVec2(Vector3 v1, Vector3 v2)
        {
            // Only x and z are used, so y is ignored and the angle is measured in the horizontal
            // plane.
            Vector2 v1_2d = new Vector2(v1.x, v1.z);
            Vector2 v2_2d = new Vector2(v2.x, v2.z);
            v1_2d.Normalize();
            v2_2d.Normalize();

            float c = CrossProduct(v1_2d, v2_2d);
            float d = Vector2.Dot(v1_2d, v2_2d);

            // Atan2 of the cross and dot products gives a signed angle in degrees between -180 and
            // 180, positive when v2 turns counter-clockwise from v1 in (x, z).
            return Mathf.Atan2(c, d) * 180 / Mathf.PI;
        }

        public static float CrossProduct(Vector2 v1, Vector2 v2)
        {
            return (v1.x * v2.y) - (v2.x * v1.y);
        }

        /// <summary>
        /// This returns an updated velocity, not a position: (v + (trg - p) × s) × f. For example,
        /// p=0, trg=10, v=0, s=0.1 and f=0.9 give 0.9; the caller adds it to the position.
        /// </summary>
        public static float Spring(float p, float trg, float v, float f, float s)
        {
            float dist = trg - p;
            float ms = dist * s;
            v += ms;
            v *= f;
            return v;
        }

        public static Vector2 Spring(Vector2 p, Vector2 trg, Vector2 v, float f, float s)
        {
            Vector2 dist = trg - p;
            Vector2 ms = dist * s;
            v += ms;
            v *= f;
            return v;
        }

        public static Vector3 Spring(Vector3 p, Vector3 trg, Vector3 v, float f, float s)
        {
            Vector3 dist = trg - p;
            Vector3 ms = dist * s;
            v += ms;
            v *= f;
            return v;
        }

        /// <summary>
        /// ベジエ曲線を求める
        /// </summary>
        /// <param name="t">時間 0～1 の範囲で指定</param>
        /// <param name="achr1">値1</param>
        /// <param name="ctrl">制御点</param>
        /// <param name="achr2">値2</param>
        /// <returns></returns>
        public static Vector2 Bezier2(float t, Vector2 achr1, Vector2 ctrl, Vector2 achr2)
        {
            Vector2 point;
            float x;
            float y;
            float t_1;

            t_1 = 1.0f - t;
            // This is the quadratic Bezier form, giving achr1 at t=0 and achr2 at t=1 and pulling
            // toward ctrl in between.
            x = (t * t) * achr2.x + 2f * t * t_1 * ctrl.x + t_1 * t_1 * achr1.x;
            y = (t * t) * achr2.y + 2f * t * t_1 * ctrl.y + t_1 * t_1 * achr1.y;

            point = new Vector2(x, y);

            return point;
        }

        public static float easeInQuad(float start, float end, float value)
        {
            // end becomes the change from start, so value 0 gives start and value 1 gives end.
            end -= start;
            return end * value * value + start;
        }

        public static float easeOutQuad(float start, float end, float value)
        {
            end -= start;
            return -end * value * (value - 2) + start;
        }

        public static float easeInOutQuad(float start, float end, float value)
        {
            // value is doubled, so 0..0.5 runs the ease-in half and 0.5..1 the ease-out half.
            value /= .5f;
            end -= start;
            if (value < 1) return end / 2 * value * value + start;
            value--;
            return -end / 2 * ((value) * (value - 2) - 1) + start;
        }

        // 等速移動＋急停止
        public static float easeOutExpo(float start, float end, float value)
        {
            end -= start;
            // At value 1 this gives start + change × (1 - 2^-10), about 99.9% of the way, not
            // exactly end.
            return end * (-Mathf.Pow(2, -10f * value / 1f) + 1f) + start;
        }

        public static float easeInExpo(float start, float end, float value)
        {
            end -= start;
            // At value 0 this gives start + change × 2^-10 rather than exactly start.
            return end * Mathf.Pow(2f, 10f * (value / 1f - 1f)) + start;
        }

        /// <summary>
        /// 桁数を返す処理
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetDigit(int value)
        {
            if (value == 0) {
                return 1;
            }

            // For positive values, 999 gives floor(2.9996) + 1 = 3 and 1000 gives 3 + 1 = 4.
            return (int)Mathf.Log10(value) + 1;
        }
    }

    /// <summary>
    /// This pairs an outcome with its probability for GetBoolWithWeight's weight table.
    /// </summary>
    internal class WeightDataObject
    {
        public bool Result { get; private set; }
        public float Weight { get; private set; }

        public WeightDataObject(bool result, float weight)
        {
            Result = result;
            Weight = weight;
        }
    }
}
