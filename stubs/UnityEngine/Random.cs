// Stand-in for UnityEngine.Random (Unity engine).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random _random = new System.Random();

        public static float value { get { return (float)_random.NextDouble(); } }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.magnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }

        public static float Range(float min, float max)
        {
            // Never returns max; Unity's float Range can return it.
            return min + (float)_random.NextDouble() * (max - min);
        }

        public static int Range(int min, int max)
        {
            return max <= min ? min : _random.Next(min, max);
        }
    }
}
