// Stand-in for UnityEngine's Random: one seeded generator for the whole game.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_rand = new System.Random();
        static int s_seed;

        public static void InitState(int seed)
        {
            s_seed = seed;
            s_rand = new System.Random(seed);
        }

        public static int seed { get => s_seed; set => InitState(value); }

        /// <summary>
        /// NextDouble stays below 1, so this never returns 1, while Unity's value is inclusive of
        /// 1.0.
        /// </summary>
        public static float value => (float)s_rand.NextDouble();

        public static float Range(float min, float max) => min + (max - min) * (float)(s_rand.Next(0x1000001) / (double)0x1000000);

        public static int Range(int min, int max) => max > min ? min + s_rand.Next(max - min) : max < min ? max + 1 + s_rand.Next(min - max) : min;

        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = s_rand.NextDouble() * 2 * Math.PI, r = Math.Sqrt(s_rand.NextDouble());
                return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
            }
        }
    }
}
