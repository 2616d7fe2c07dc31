/*
 * Sizes a bar to the fraction value/max of the width it had at Start, and can ease there with an
 * iTween value tween while a label shows the number.
 */
using UnityEngine;

public class SlicedProgressBar : MonoBehaviour {

	[SerializeField]
	private RectTransform gaugeBar;
	[SerializeField]
	private TMPro.TextMeshProUGUI progressLabel;
	public bool doAnimate;
	public float animationTime;
	public bool showDenominator = true;
	public string labelPrefix = string.Empty;

	private float _initialWidth;
	private float _value;
	private float _maxValue;

	private void Start() {
		// The bar's designed width counts as 100 percent, so a SetValue call before Start scales
		// against zero.
		_initialWidth = gaugeBar.sizeDelta.x;
	}

	public void SetValue(float value, float maxValue) {
		if (progressLabel != null) {
			if (showDenominator) {
				progressLabel.text = string.Format("{0}{1}/{2}", labelPrefix, value.FormatLargeNumberAsString(), maxValue.FormatLargeNumberNoAlloc());
			} else {
				progressLabel.text = $"{labelPrefix}{value.FormatLargeNumberAsString()}";
			}
		}

		_maxValue = maxValue;
		_value = Mathf.Clamp(value, 0f, _maxValue);
		// For example, value 30, max 120 and a start width of 200 give 0.25 * 200 = 50; the label
		// above shows the value before clamping.
		float toWidth = (_value / _maxValue) * _initialWidth;
		if (doAnimate) {
			AnimateTo(toWidth);
		} else {
			ScaleBar(toWidth);
		}
	}

	private void AnimateTo(float toWidth) {
		float fromWidth = gaugeBar.sizeDelta.x;

		// Stopping first keeps only one tween on this object, so a new tween starts from the width
		// the bar currently shows.
		iTween.Stop(gameObject);
		var tweenData = new System.Collections.Hashtable();
		tweenData.Add("from", fromWidth);
		tweenData.Add("to", toWidth);
		tweenData.Add("time", animationTime);
		tweenData.Add("onupdate", "AnimationCallback");
		tweenData.Add("onupdatetarget", gameObject);
		tweenData.Add("ignoretimescale", true);
		iTween.ValueTo(gameObject, tweenData);
	}

	private void AnimationCallback(float value) {
		ScaleBar(value);
	}

	private void ScaleBar(float width) {
		gaugeBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
	}

}
