// Stand-in for Unity's engine part: Mathf and Random.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        /// <summary>
        /// Internal here; Unity's Mathf.Rad2Deg is public.
        /// </summary>
        internal const float Rad2Deg = 180f / PI;

        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Abs(float f) => Math.Abs(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);

        // The shortest signed turn from current to target, in -180..180.
        public static float DeltaAngle(float current, float target)
        {
            float d = Repeat(target - current, 360f);
            return d > 180f ? d - 360f : d;
        }
        /// <summary>
        /// Clamp and Clamp01 are internal here, unlike Unity, where both are public.
        /// </summary>
        internal static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        internal static float Clamp01(float v) => Clamp(v, 0f, 1f);
    }

    public static class Random
    {
        internal static System.Random rng = new System.Random();

        // Unity: the int version excludes max; the float version includes it.
        public static int Range(int min, int max) => min >= max ? min : rng.Next(min, max);
        public static float Range(float min, float max) => min + (max - min) * (rng.Next(0x1000001) / (float)0x1000000);
    }
}
