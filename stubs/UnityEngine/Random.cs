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

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = sRandom.NextDouble() * Math.PI * 2;
                double r = Math.Sqrt(sRandom.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = sRandom.NextDouble() * 2 - 1;
                double angle = sRandom.NextDouble() * Math.PI * 2;
                double r = Math.Sqrt(1 - z * z);
                return new Vector3((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r), (float)z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)Math.Pow(sRandom.NextDouble(), 1.0 / 3.0); }
        }

        public static Quaternion rotation
        {
            get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); }
        }
    }
}
