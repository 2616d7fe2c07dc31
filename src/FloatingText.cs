/*
 * Displays a running number above a unit, then makes it rise, fade and go away. Awake opens a
 * tally window of tallyDuration seconds. Each TallyCombatEffect call in that window adds to the
 * total, rewrites the text and plays a trigger animation or a shake, while Update keeps the text
 * facing the main camera and over the unit. After the window, Update moves it up at floatSpeed,
 * fades its alpha over floatDuration and destroys it.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class FloatingText : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI activeMesh;

    [SerializeField] private float tallyDuration = 2.0f;
    [SerializeField] private float floatDuration = 2.0f;
    [SerializeField] private float floatSpeed = 1.0f;

    [SerializeField] private bool useAnimation = false;
    [SerializeField] private float punchTime = 0.0f;
    [SerializeField] private float punchScale = 1.0f;
    [SerializeField] private float shakeDuration = 0.25f;
    [SerializeField] private Vector2 shakeMagnitude = Vector2.zero;
    public string suffix = string.Empty;

    private Transform unitTransform = null;
    private Transform shakeRoot = null;

    private bool _largeNumbers = false;

    private double tally;
    private float tallyExpiration;
    private float floatExpiration;

    private static int animTrigger = Animator.StringToHash("begin");

    public bool IsTallying { get { return Time.time < tallyExpiration; } }

    public void Initialize(bool selectFriendly, Transform inUnitTransform, int healthDelta, bool largeNumbers)
    {
        activeMesh.gameObject.SetActive(true);

        shakeRoot = activeMesh.transform;
        unitTransform = inUnitTransform;
        _largeNumbers = largeNumbers;

        if (punchTime > 0.0f)
            iTween.PunchScale(gameObject, punchScale * Vector3.one, punchTime);
    }

    public void TallyCombatEffect(float delta)
    {
        TallyCombatEffect((double)delta);
    }

    public void TallyCombatEffect(double delta)
    {
        tally += delta;
        // The minus sign is stripped from the formatted total, so a tally of -150 reads like 150,
        // followed by the suffix.
        string tempTally = AppUtil.FormatLargeNumberAsString(tally, false, 1).ToString().Replace("-", string.Empty);
        activeMesh.text = tempTally + suffix;

        if (useAnimation)
            GetComponent<Animator>().SetTrigger(animTrigger);
        else
            StartCoroutine(Shake());
    }

    void Awake()
    {
        tally = 0.0;
        tallyExpiration = Time.time + tallyDuration;
        floatExpiration = 0.0f;

        if (Camera.main)
            transform.rotation = Camera.main.transform.rotation;
    }

    void Update()
    {
        if (Camera.main)        //Keep the UI facing the camera
            transform.rotation = Camera.main.transform.rotation;

        if (IsTallying)         //Stay above unit
        {
            // Follows only the unit's x and z; the height stays as it is.
            if (unitTransform)
                transform.position = new Vector3(unitTransform.position.x, transform.position.y, unitTransform.position.z);
        }
        else
        {
            // Zero marks "not started", so the float end time is fixed once, on the first frame
            // after tallying ends.
            if (floatExpiration == 0.0f)
                floatExpiration = Time.time + floatDuration;

            if (floatExpiration <= Time.time)
            {
                // Clamping to now gives this frame an alpha of 0 while the object waits for its
                // deferred destroy.
                floatExpiration = Time.time;
                Destroy(gameObject);
            }

            // Alpha runs from 1 down to 0: with floatDuration 2 and 0.5 s left it is 0.25.
            float percentRemaining = (floatExpiration - Time.time) / floatDuration;
            activeMesh.color = new Color(activeMesh.color.r, activeMesh.color.g, activeMesh.color.b, percentRemaining);

            transform.position += Vector3.up * floatSpeed * Time.deltaTime;
        }
    }

    private IEnumerator Shake()
    {
        if (shakeRoot == null)
            yield break;

        float elapsed = 0.0f;

        while (elapsed < shakeDuration)
        {
            elapsed += Time.deltaTime;
            float percentComplete = elapsed / shakeDuration;

            // Keeps full strength for the first 75% of the shake, then fades linearly: at 87.5%
            // the damper is 0.5, and at 100% it is 0.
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
