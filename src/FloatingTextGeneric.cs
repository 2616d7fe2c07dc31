/*
 * Shows a fixed text at a point above a unit. The text rises at floatSpeed, fades out over
 * floatDuration and then destroys itself, always facing the main camera. It has no tally phase, so
 * the fade starts on the first Update. Initialize sets the text, colour, position, scale and
 * duration.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class FloatingTextGeneric : MonoBehaviour {
    [SerializeField] private TextMeshProUGUI activeMesh;
    [SerializeField] private float tallyDuration    = 2.0f;
    [SerializeField] private float floatDuration    = 2.0f;
    [SerializeField] private float floatSpeed       = 1.0f;

    [SerializeField] private float punchTime    = 0.0f;
    [SerializeField] private float punchScale   = 1.0f;
    [SerializeField] private float shakeDuration= 0.25f;
    [SerializeField] private Vector2 shakeMagnitude = Vector2.zero;

    public string suffix = string.Empty;

    private Transform unitTransform     = null;
    private Transform shakeRoot         = null;

    private bool    _largeNumbers       = false;

    private float tally;
    private float tallyExpiration;
    private float floatExpiration;

    /// <summary>
    /// colorType 1 gives magenta, 2 gives orange, and 0 or any other value gives white. The
    /// position is the unit's plus offset on y only; scaleOffset scales x and y and leaves z at 1.
    /// </summary>
    public void Initialize(Transform inUnitTransform, string text, float offset=0, float scaleOffset=1, float timeScale=1, int colorType=0) {
        activeMesh.gameObject.SetActive(true);

        shakeRoot       = activeMesh.transform;
        unitTransform   = inUnitTransform;
        activeMesh.text = text;
        switch (colorType) {
            case 2: //Orange
                activeMesh.color = new UnityEngine.Color (1.0f, 0.5f, 0.0f, 1.0f);
                break;
            case 1: //Pink
                activeMesh.color = UnityEngine.Color.magenta;
                break;
            case 0: //White
                activeMesh.color = UnityEngine.Color.white;
                break;
            default :   //White
                activeMesh.color = UnityEngine.Color.white;
                break;
        }

        transform.position      = new Vector3(unitTransform.position.x, unitTransform.position.y + offset, unitTransform.position.z);
        transform.localScale    = new Vector3(1.0f * scaleOffset, 1.0f * scaleOffset, 1.0f);
        
        // Multiplies the serialized value in place, so timeScale 1.5 turns 2 s into 3 s, and each
        // further call scales it again. Update fixes the expiry from floatDuration on its first
        // run, so Initialize must come before that frame to have an effect.
        floatDuration = floatDuration * timeScale;

        if (punchTime > 0.0f)
            iTween.PunchScale(gameObject, punchScale * Vector3.one, punchTime);
    }

    void Awake() {
        floatExpiration = 0.0f;

        if (Camera.main)
            transform.rotation = Camera.main.transform.rotation;
    }

    void Update() {
        if (Camera.main)        //Keep the UI facing the camera
            transform.rotation = Camera.main.transform.rotation;

        {
            // Zero means the fade has not started, so the end time is set only once.
            if (floatExpiration == 0.0f)
                floatExpiration = Time.time + floatDuration;

            if (floatExpiration <= Time.time) {
                // Clamping to now gives an alpha of 0 for this last frame before the deferred
                // destroy.
                floatExpiration = Time.time;
                Destroy(gameObject);
            }

            // For example, floatDuration 2 with 1 s left gives an alpha of 0.5.
            float percentRemaining = (floatExpiration - Time.time) / floatDuration;
            activeMesh.color = new Color(activeMesh.color.r, activeMesh.color.g, activeMesh.color.b, percentRemaining);

            transform.position += Vector3.up * floatSpeed * Time.deltaTime;
        }
    }

    private IEnumerator Shake() {
        if (shakeRoot == null)
            yield break;

        float elapsed = 0.0f;

        while (elapsed < shakeDuration) {
            elapsed += Time.deltaTime;
            float percentComplete = elapsed / shakeDuration;

            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            float x = Random.value * 2.0f - 1.0f;
            float y = Random.value * 2.0f - 1.0f;
            x *= shakeMagnitude.x * damper;
            y *= shakeMagnitude.y * damper;

            shakeRoot.localPosition = new Vector3(x, y, 0f);

            yield return null;
        }

        shakeRoot.localPosition = Vector3.zero;
    }
}
