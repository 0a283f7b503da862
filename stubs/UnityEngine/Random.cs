// Stands in for Unity (UnityEngine.Random): the engine can't be had here. A seedable generator
// (System.Random); InitState or seed sets the seed.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random sRandom = new System.Random();
        private static int sSeed;

        public static int seed
        {
            get { return sSeed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            sSeed = seed;
            sRandom = new System.Random(seed);
        }

        // Between 0 and 1, both included.
        public static float value
        {
            get { return (float)(sRandom.Next(0, 16777217) / 16777216.0); }
        }

        // min included, max included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // min included, max excluded (min when they are equal).
        public static int Range(int min, int max)
        {
            return max <= min ? min : sRandom.Next(min, max);
        }

        public static Quaternion rotation
        {
            get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); }
        }
    }
}
