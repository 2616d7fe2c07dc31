/*
 * Shakes a UI element for one second after Shake is run from the context menu, offsetting it
 * randomly around its recorded position each frame. Once the timer drops below zero, the position
 * is restored.
 */
using UnityEngine;

public class ScreenShake : MonoBehaviour
{
    private float shakeDuration = 0f;
    private float decreaseFactor = 1f;
    private Vector3 originalPos;
    private RectTransform rectTrans;
    private float shakeAmount = 0.7f;

    [ContextMenu("Shake")]
    void Shake()
    {
        rectTrans = GetComponent<RectTransform>();
        originalPos = rectTrans.localPosition;
        shakeAmount = 7f;
        shakeDuration = 1f;
    }

    // Update is called once per frame
    void Update()
    {
        // The duration is 0 until Shake runs, so rectTrans is not used before Shake assigns it.
        if (shakeDuration > 0)
        {
            // Random.insideUnitSphere times 7 gives offsets of up to 7 units in any direction.
            rectTrans.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

            shakeDuration -= Time.deltaTime * decreaseFactor;
        }
        else if (shakeDuration < 0)
        {
            shakeDuration = 0f;
            rectTrans.localPosition = originalPos;
        }
    }
}
