using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A progress bar of a value against a maximum, with a "value/max" label. A change can run over
/// time, also through several maxima in turn (the levels crossed on the way).
/// </summary>
public class WidgetFloatProgress : MonoBehaviour
{
	const float kAnimationTime = 0.5f;

	[SerializeField] private Image fill;
	[SerializeField] private TextMeshProUGUI label;

	private double currentValue;
	private Coroutine progressRoutine;

	/// <summary>
	/// Animated from the value shown, unless animate is false or the bar is hidden.
	/// </summary>
	public void SetValue(double value, double maxValue, bool animate = true)
	{
		StopProgress();
		if (animate && gameObject.activeInHierarchy)
		{
			progressRoutine = StartCoroutine(Progress(currentValue, value, maxValue, kAnimationTime));
		}
		else
		{
			Show(value, maxValue);
		}
	}

	/// <summary>
	/// Runs from `from` against the first maximum to `to` against the last, filling each maximum
	/// but the last on the way, timePerStep seconds each.
	/// </summary>
	public void SetValue(float from, float[] maxValues, float to, float timePerStep)
	{
		StopProgress();
		if (maxValues.Length > 0)
		{
			progressRoutine = StartCoroutine(ProgressThrough(from, maxValues, to, timePerStep));
		}
	}

	private void StopProgress()
	{
		if (progressRoutine != null)
		{
			StopCoroutine(progressRoutine);
			progressRoutine = null;
		}
	}

	private IEnumerator ProgressThrough(float from, float[] maxValues, float to, float timePerStep)
	{
		for (int i = 0; i < maxValues.Length; i++)
		{
			bool isLast = i == maxValues.Length - 1;
			yield return Progress(i == 0 ? from : 0f, isLast ? to : maxValues[i], maxValues[i], timePerStep);
		}
		progressRoutine = null;
	}

	private IEnumerator Progress(double from, double to, double maxValue, float time)
	{
		for (float elapsed = 0f; elapsed < time; elapsed += Time.deltaTime)
		{
			Show(from + (to - from) * (elapsed / time), maxValue);
			yield return null;
		}
		Show(to, maxValue);
	}

	private void Show(double value, double maxValue)
	{
		currentValue = value;
		fill.fillAmount = maxValue > 0 ? Mathf.Clamp01((float)(value / maxValue)) : 0f;
		label.text = AppUtil.FormatLargeNumberAsString(value) + "/" + AppUtil.FormatLargeNumberAsString(maxValue);
	}
}
