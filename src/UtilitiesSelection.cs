#if UNITY_EDITOR

using System.Linq;
using UnityEditor;

public static class UtilitiesSelection
{
	public static bool IsObjectSelected(UnityEngine.Object inObject, bool inConsiderParents = false)
	{
		return Selection.Contains(inObject) || (inConsiderParents && Selection.transforms.SelectMany(_transform => _transform.parent.AllParents()).Contains(inObject));
	}
}

#else

public static class UtilitiesSelection
{
	public static bool IsObjectSelected(UnityEngine.Object inObject, bool inConsiderParents = false)
	{
		return false;
	}
}

#endif // UNITY_EDITOR
