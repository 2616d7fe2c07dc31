using UnityEngine;
using UnityObject = UnityEngine.Object;

public static class UtilitiesTransform
{
	/// <summary>
	/// Returns true when the transform's instance ID is greater than zero.
	/// </summary>
	public static bool IsTransformPrefab(Transform inTransform)
	{
		return inTransform.GetInstanceID() > 0;
	}
}
