/*
 * A reward label that Begin switches on with an amount. It holds still for 1.5 seconds, during
 * which IncreaseReward can add to the shown total, then rises one unit over 1.5 seconds and
 * destroys itself. IsFloating turns true once the hold ends.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TownBuildingFloatingText : MonoBehaviour {
    const float holdDuration = 1.5f;
    const float floatDuration = 1.5f;
    const float distance = 1.0f;

    [SerializeField]
    private TextMeshProUGUI text;

    public bool IsFloating {
        get {
            return ( Time.time - startTime ) > holdDuration;
        }
    }

    Vector3 startPosition;
    Vector3 endPosition;

    float startTime;

    /// <summary>
    /// startTime is zero only before Begin, so the template hides itself while a started clone
    /// stays visible.
    /// </summary>
    void Awake() {
        // hide the template until it is started
        if ( startTime == 0 ) {
            gameObject.SetActive( false );
        }
    }

    public void Begin( float amount ) {
        IncreaseReward( amount );

        startTime = Time.time;
        gameObject.SetActive( true );
        startPosition = transform.position;
        // The end point is one world unit above the position where Begin was called.
        endPosition = startPosition + ( Vector3.up * distance );
    }

    float currentAmount;

    public void IncreaseReward( float amount ) {
        currentAmount += amount;
        text.SetCharArray( AppUtil.FormatLargeNumberNoAlloc( currentAmount, false, 1 ) );
    }

    void Update() {
        float elapse = Time.time - startTime;
        // The object is destroyed three seconds after Begin. Until the first 1.5 seconds pass, it
        // stays where it is.
        if ( startTime + holdDuration + floatDuration < Time.time ) {
            Destroy( gameObject );
        } else if ( startTime + holdDuration < Time.time ) {
            // For example, 2.25 seconds after Begin the fraction is (2.25 - 1.5) / 1.5 = 0.5, so
            // the text is halfway up.
            transform.position = Vector3.Lerp( startPosition, endPosition, ( elapse - holdDuration ) / floatDuration );
        }
    }
}
