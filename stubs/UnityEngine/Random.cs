// Stand-in for the Unity engine (UnityEngine): Random (seedable; int Range exclusive, float Range inclusive).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_rng = new System.Random();

        public static void InitState(int seed) { s_rng = new System.Random(seed); }

        static double Next() => s_rng.NextDouble();

        /// <summary>A float in [0, 1] inclusive.</summary>
        public static float value => (float)Math.Min(1.0, Next() * (1.0 + 1e-7));
        public static float Range(float min, float max) => min + (max - min) * value;
        /// <summary>An int in [min, max) (max exclusive); returns min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return min + (int)Math.Floor(Next() * ((long)max - min));
        }
        public static Vector2 insideUnitCircle
        {
            get { double a = Next() * Math.PI * 2, r = Math.Sqrt(Next()); return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r)); }
        }
    }
}
