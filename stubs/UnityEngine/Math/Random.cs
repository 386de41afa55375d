// Stand-in for UnityEngine.Random: a seedable pseudo-random source with Unity's Range rules.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Random = new System.Random();

        // Re-seeds the source so that a run can be repeated.
        public static void InitState(int seed) { s_Random = new System.Random(seed); }

        // The maximum is exclusive; an empty range gives min, a reversed one counts down from min.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? s_Random.Next(min, max) : s_Random.Next(max + 1, min + 1);
        }
    }
}
