// Stand-in for UnityEngine.ISerializationCallbackReceiver (Unity engine): called around the
// copies Instantiate makes and after the Resources loader sets fields.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
