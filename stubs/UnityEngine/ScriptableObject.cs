// Stand-in for UnityEngine.ScriptableObject (Unity engine): a data asset that gets Awake and
// OnEnable when it is created (loaded from Resources or instantiated).
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal void Created()
        {
            object result;
            SendMessageTo("Awake", null, out result);
            SendMessageTo("OnEnable", null, out result);
        }

        internal override void DestroyNow()
        {
            if (!_destroyed)
            {
                object result;
                SendMessageTo("OnDisable", null, out result);
                SendMessageTo("OnDestroy", null, out result);
            }
            base.DestroyNow();
        }
    }
}
