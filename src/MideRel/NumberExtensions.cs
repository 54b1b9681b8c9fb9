using System;

namespace MideRel
{
    public static class NumberExtensions
    {
        public static long RoundLong(this long value, long roundTo)
        {
            return (long)Math.Round(value / (double)roundTo) * roundTo;
        }

        public static float Remap01(this float value, float from, float to)
        {
            return (value - from) / (to - from);
        }
    }
}
