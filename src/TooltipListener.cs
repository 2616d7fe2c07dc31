/*
 * Shows a tooltip once the pointer has been held on this UI object for a wait time, and closes it
 * on release or exit. Initialize wires the EventTrigger callbacks and a coroutine does the wait.
 * _isDisplayingTip records whether a Close is still owed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TooltipListener : MonoBehaviour {
	private Coroutine _tooltipCoroutine;

	private ITooltipSource _tooltipSource;
	private float _waitTime = 0.5f;
	private WidgetTooltip.Options _options;

	private bool _isDisplayingTip = false;

	private EventTrigger _eventTrigger;

	public void Initialize(ITooltipSource inTooltipSource, float inWaitTime, WidgetTooltip.Options inOptions) {
		_tooltipSource = inTooltipSource;
		_waitTime = inWaitTime;
		_options = inOptions;

		_eventTrigger = gameObject.GetOrAddComponent<EventTrigger>();

		List<EventTrigger.Entry> triggers = new List<EventTrigger.Entry>(3);

		EventTrigger.Entry downEntry = new EventTrigger.Entry();
		downEntry.eventID = EventTriggerType.PointerDown;
		downEntry.callback.AddListener(StartTooltipCoroutine);
		triggers.Add(downEntry);

		EventTrigger.Entry upEntry = new EventTrigger.Entry();
		upEntry.eventID = EventTriggerType.PointerUp;
		upEntry.callback.AddListener(StopTooltipCoroutine);
		triggers.Add(upEntry);

		EventTrigger.Entry exitEntry = new EventTrigger.Entry();
		exitEntry.eventID = EventTriggerType.PointerExit;
		exitEntry.callback.AddListener(StopTooltipCoroutine);
		triggers.Add(exitEntry);

		// Assigning a new list replaces any entries the EventTrigger already had.
		_eventTrigger.triggers = triggers;

		UtilitiesUI.MakeForwardDragEvents(this, true);
	}

	private void StartTooltipCoroutine(BaseEventData inData) {
		// Cancelling first leaves at most one pending wait, and it closes a tip that an earlier
		// press already showed.
		StopTooltipCoroutine(inData);

		_tooltipCoroutine = StartCoroutine(WaitThenDisplayTooltip_Coroutine());
	}

	private IEnumerator WaitThenDisplayTooltip_Coroutine() {
		if (_tooltipSource != null) {
			// With a wait of zero or less, the tip shows at once, inside the press callback.
			if (_waitTime > 0) {
				yield return new WaitForSeconds(_waitTime);
			}

			_isDisplayingTip = true;
			Managers.ScreenMgr.Tooltip.LoadTip(_tooltipSource.GetTitle(), _tooltipSource.GetDesc(), transform as RectTransform, _options);
		}

		// Clearing the handle lets StopTooltipCoroutine skip stopping a coroutine that has already
		// finished.
		_tooltipCoroutine = null;
	}

	private void StopTooltipCoroutine(BaseEventData inData) {
		if (_tooltipCoroutine != null) {
			StopCoroutine(_tooltipCoroutine);
			_tooltipCoroutine = null;
		}

		if (_isDisplayingTip) {
			Managers.ScreenMgr.Tooltip.Close();
		}
		_isDisplayingTip = false;
	}

	public void ShutDown() {
		if (_eventTrigger) {
			DestroyImmediate(_eventTrigger);
			_eventTrigger = null;
		}
	}
}
