// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity engine, Android): the game
// only declares a field of AndroidJavaClass (PerformanceTracker) and calls nothing on it, so no
// call reaches Java here.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
    }
}
