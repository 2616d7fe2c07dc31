/*
 * Copies the inspector sorting order and layer onto this object's MeshRenderer once at Start, if
 * it has one.
 */
using UnityEngine;

public class SortingOrder : MonoBehaviour {

	public int sortingOrder;
	public string layerName = "Midground";

	private MeshRenderer mesh;

	private void Start() {
		mesh = GetComponent<MeshRenderer>();
		if (mesh) {
			mesh.sortingOrder = sortingOrder;
			mesh.sortingLayerName = layerName;
		}
	}
}
