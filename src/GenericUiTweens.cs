/*
 * One-shot UI animations on a passed object. iTween handles punch, slide and scale, and two
 * coroutines run on this component to fade a text in and an image out by lerping alpha each frame.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

public class GenericUiTweens : MonoBehaviour
{
	public void GenericBounce(GameObject actor)
	{
		iTween.PunchScale(actor, 2*Vector3.one, 0.5f);
	}

	public void GenericSlideIn(GameObject actor)
	{
		float num = actor.transform.position.x;
		// Jumps 80 units right in world space, then tweens back to the original x over 0.5 s.
		actor.transform.position = new Vector3(num + 80, actor.transform.position.y, actor.transform.position.z);
		iTween.MoveTo(actor, new Vector3(num, actor.transform.position.y, actor.transform.position.z), 0.5f);
	}

	public void GenericFlash(Image flash)
	{
		StartCoroutine(Flash(flash));
	}
	
	public void GenericFadeInText(TextMeshProUGUI text)
	{
		StartCoroutine(FadeInText(text));
	}

	public void GenericScaleIn(GameObject actor)
	{
		actor.transform.localScale = Vector3.zero;
		iTween.ScaleTo(actor, Vector3.one, 0.25f);
	}

	private IEnumerator FadeInText(TextMeshProUGUI text)
	{
		var ElapsedTime = 0f;
		var TotalTime = .5f;
		while (ElapsedTime < TotalTime)
		{
			ElapsedTime += Time.deltaTime;
			// Elapsed time can overshoot TotalTime on the last frame; Lerp clamps t to 1, so alpha
			// ends at exactly 1.
			text.color = new Vector4(text.color.r, text.color.g, text.color.b, Mathf.Lerp (0, 1, ElapsedTime / TotalTime));
			yield return null;
		}
	}
	
	private IEnumerator Flash(Image flash)
	{
		var ElapsedTime = 0f;
		var TotalTime = 1f;
		while (ElapsedTime < TotalTime)
		{
			ElapsedTime += Time.deltaTime;
			flash.color = new Vector4(flash.color.r, flash.color.g, flash.color.b, Mathf.Lerp (1, 0, ElapsedTime / TotalTime));
			yield return null;
		}
	}
}
