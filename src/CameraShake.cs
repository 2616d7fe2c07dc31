/*
 * Jitters the transform around a captured pose: Shake records the current position and rotation,
 * then Update offsets from them each frame while intensity decays linearly to zero.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    private Vector3 originPosition;
    private Quaternion originRotation;
    public float shake_decay;
    public float shake_intensity;

    void Update()
    {
        if (shake_intensity > 0)
        {
            transform.position = originPosition + Random.insideUnitSphere * shake_intensity;
            transform.rotation = new Quaternion(
                originRotation.x + Random.Range(-shake_intensity, shake_intensity) * .2f,
                originRotation.y + Random.Range(-shake_intensity, shake_intensity) * .2f,
                originRotation.z + Random.Range(-shake_intensity, shake_intensity) * .2f,
                originRotation.w + Random.Range(-shake_intensity, shake_intensity) * .2f);
            // Decay is per frame, not per second: 0.02 falls by 0.002 each frame, so a default
            // shake lasts about ten frames.
            shake_intensity -= shake_decay;
        }
    }

    public void Shake(){
        originPosition = transform.position;
        originRotation = transform.rotation;
        shake_intensity = .02f;
        shake_decay = 0.002f;
    }
}
