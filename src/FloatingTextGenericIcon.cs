/*
 * Shows a floating counter beside an icon. Initialize resets the tally and takes the text
 * transform as the shake target. Each TallytEffect call adds to the tally, rewrites the label and
 * starts a short random shake. While floating is set, Update drifts the object upward and fades
 * the text; in the second half it also shrinks the text and icon, then destroys the object.
 * FinishedAnimating hands the tally back to the HUD and returns the object to the pool.
 */
using System.Collections;
using DorvaDex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

public class FloatingTextGenericIcon : MonoBehaviour
{	
	[SerializeField] private	TextMeshProUGUI 	activeMesh;
	[SerializeField] private float tallyDuration=2f;
	[SerializeField] private float floatDuration=2f;
	[SerializeField] private float floatSpeed=1f;
	[SerializeField] private float scaleSpeed=0.1f;		//speed at which the text scales down as it fades out
	[SerializeField] private float punchScale = 1f;
    [SerializeField] private float punchTime;
	[SerializeField] private float shakeDuration = 0.25f;
	[SerializeField] private Vector2 shakeMagnitude = Vector2.zero;

	[SerializeField] private bool 		floating = true;

	[SerializeField] private GameObject icon;
		
	
	[SerializeField] private SpriteRenderer iconImage;

	private Transform unitTransform;
	private Transform shakeRoot;

	private float tally;
	private float tallyExpiration;
	private float floatExpiration;
	
	public void Initialize(bool isFloating = true)
	{
		tally = 0;
		tallyExpiration = Time.time + tallyDuration;
		floatExpiration = 0;
		floating = isFloating;
        (activeMesh).gameObject.SetActive(true);
        // Until Initialize sets this, Shake exits at once, so TallytEffect shows no shake before
        // then.
        shakeRoot = activeMesh.transform; 

		iTween.Init(gameObject);
        if (punchTime > 0)
        {
            iTween.PunchScale(gameObject, punchScale*Vector3.one, punchTime);
        }
    }

    public void TallytEffect(float delta)
	{                
		tally += delta;
		string tallyLabel = AppUtil.FormatLargeNumberAsString(tally, false, 1); 
		(activeMesh).text = tallyLabel;
		
		StartCoroutine(Shake());
	}

	private void Awake()
	{
		tally = 0;
		tallyExpiration = Time.time + tallyDuration;
		floatExpiration = 0;
	}

	private void Update()
	{
		if (floating)
		{
			// Zero means not started: the first floating frame sets the end time floatDuration
			// seconds ahead.
			if (floatExpiration == 0f)
			{
				floatExpiration = Time.time + floatDuration;
			}			

			if (floatExpiration <= Time.time)
			{
				floatExpiration = Time.time;
				Destroy(gameObject);
			}

			// Fraction of float time left: with floatDuration 2 and 0.5 s to go, alpha is 0.25.
			float alpha = (floatExpiration - Time.time) / floatDuration;

			(activeMesh).color = new Color((activeMesh).color.r, (activeMesh).color.g, (activeMesh).color.b, alpha);
			transform.position += (Vector3.up * floatSpeed) * Time.deltaTime;

			// Alpha below 0.5 is the second half of the float; shrinking stops once the text's x
			// scale is no longer positive.
			if ((activeMesh).color.a < 0.5f)
			{
				if ((activeMesh).transform.localScale.x > 0)
				{
					(activeMesh).transform.localScale -= ((Vector3.one * scaleSpeed) * Time.deltaTime);
					
					if (icon.transform.localScale.x > 0)
						icon.transform.localScale -= ((Vector3.one * scaleSpeed) * Time.deltaTime);
				}
			}
		}
	}

	public void SetSprite(Sprite sprite)
	{
		iconImage.sprite = sprite;		
	}
	
	
	private  IEnumerator Shake()
	{
		if (shakeRoot == null) {
			yield break;
		}
		float elapsed = 0.0f;
		while (elapsed < shakeDuration)
		{
			elapsed += Time.deltaTime;
			float percentComplete = elapsed / shakeDuration;				
			// Damper stays 1 for the first 75% of the shake, then falls linearly to 0; at 87.5% it
			// is 0.5.
			float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
			// map value to [-1, 1]
			float x = Random.value * 2.0f - 1.0f;
			float y = Random.value * 2.0f - 1.0f;
			x *= shakeMagnitude.x * damper;
			y *= shakeMagnitude.y * damper;
			shakeRoot.localPosition = new Vector3(x, y, 0);
			yield return null;
		}
		shakeRoot.localPosition = Vector3.zero;
	}
	
	private void FinishedAnimating()
	{
		// GoldLabel subtracts floatingCoins from the gold it shows, so removing this tally lets
		// that label reach the full amount.
		SynapseBehaviourSingleton<MainHUDController>.Instance.floatingCoins -= tally;
		SynapseBehaviourSingleton<MainHUDController>.Instance.PunchSoftIcon();
		ObjectPool.Recycle(this);
	}
	
}
