/*
 * Exposes a serialized zoom factor read-only, and in the editor draws a red vertical line ten
 * times that factor tall through a sphere.
 */
using UnityEngine;

public class ParallaxKeyFrame : MonoBehaviour {

    [SerializeField]
    private float zoomFactor = 1f;
    public float ZoomFactor
    {
        get
        {
            return zoomFactor;
        }
    }

    void OnDrawGizmos()
    {
        Vector3 offset = new Vector3(0, 5f * zoomFactor, 0);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position + offset, transform.position - offset);
        Gizmos.DrawSphere(transform.position, 0.5f);
    }
}
