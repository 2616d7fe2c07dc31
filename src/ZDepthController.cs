/*
 * Whenever the transform changes, sets z from y so that higher objects sit deeper, and can also
 * shrink them with height.
 */
using UnityEngine;

public class ZDepthController : MonoBehaviour 
{	
    [SerializeField]
    [ExecuteInEditMode]
    bool ScaleByZ;

    void Update()
    {
        if( transform.hasChanged == true ) 
        {
            // y 0 maps to z 0 and y 300 to z 40; values outside that range are extrapolated, not
            // clamped.
            transform.position = new Vector3 (transform.position.x, transform.position.y, Remap(transform.position.y, 0, 300, 0, 40));
            if( ScaleByZ && transform.hasChanged == true )
            {
                // At y 1000 the scale is halved.
                transform.localScale = new Vector3( Remap(transform.position.y, 0, 1000, 1, 0.5f), Remap(transform.position.y, 0, 1000, 1, 0.5f), 1 );
            }

            // Setting the position marks the transform as changed. Clearing the flag here stops
            // the next Update from reapplying.
            transform.hasChanged = false;
        }
    }

    private float Remap (float value, float from1, float to1, float from2, float to2) 
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }

}
