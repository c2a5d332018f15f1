// Stands in for Unity's UnityEngine.Random: a shared pseudo-random source.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random Source = new System.Random();

        /// <summary>A float in [min, max] (both ends included).</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)Source.NextDouble();
        }

        /// <summary>An int in [min, max) (max excluded); min when the range is empty.</summary>
        public static int Range(int min, int max)
        {
            return max > min ? Source.Next(min, max) : min;
        }
    }
}
