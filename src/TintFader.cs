/*
 * Tweens a color from start to end over a duration with iTween and applies each step to every
 * SpriteRenderer under this object, inactive ones included.
 */
using UnityEngine;
using System.Collections;

public class TintFader : MonoBehaviour {

	public void Tint(Color startColor, Color endColor, float duration) {
		Hashtable tweenData = new Hashtable();
		tweenData.Add("from", startColor);
		tweenData.Add("to", endColor);
		tweenData.Add("time", duration);
		tweenData.Add("onupdate", "UpdateColor");
		iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, tweenData);
	}

	private void UpdateColor(Color color) {
		SpriteRenderer[] ren = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
		foreach (var r in ren) {
			r.color = color;
		}
	}

}
