/*
 * Drives a native touch-screen keyboard and reports its progress through callbacks. openKeyboard
 * stores the callbacks and opens the keyboard. Update must then run every frame to blink a cursor
 * string, enforce the character limit, forward the text and detect when the keyboard closes. A
 * non-null _keyboard marks an open session, and both cancelKeyboard and completeKeyboard clear it,
 * so each session ends with one final callback.
 */
using UnityEngine;

public class KeyboardUtil
{
	public const string CURSOR_INDICATOR = "|";

	private TouchScreenKeyboard _keyboard;
	private float _lastCursor;
	private float CursorRate = 1.0f;
	private string _cursorText;

	private int _maxChars;

	CallbackKeyboardPosition positionCallback;
	CallbackUpdateKeyboard updateCallback;
	CallbackCompleteKeyboard completeCallback;
	Callback cancelCallback;

	public void openKeyboard(string text, CallbackUpdateKeyboard updateCallback, CallbackCompleteKeyboard completeCallback, CallbackKeyboardPosition positionCallback, Callback cancelCallback, int maxChars = 0)
	{
		// This runs before the new callbacks are stored, so an earlier session is closed through
		// its own cancel and position callbacks.
		cancelKeyboard();

		this.updateCallback = updateCallback;
		this.completeCallback = completeCallback;
		this.positionCallback = positionCallback;
		this.cancelCallback = cancelCallback;

		_maxChars = maxChars;

		_keyboard = TouchScreenKeyboard.Open(text);
		positionCallback(TouchScreenKeyboard.area);
	}

	public void cancelKeyboard()
	{
		if (_keyboard == null)
			return;

		if (cancelCallback != null)
		{
			cancelCallback();
		}

		_keyboard = null;
		positionCallback(new Rect(0, 0, 0, 0));
	}

	public void completeKeyboard()
	{
		if (_keyboard == null)
			return;

		if (completeCallback != null)
		{
			completeCallback(_keyboard.text);
		}

		_keyboard = null;
	}

	public void Update()
	{
		if(_keyboard != null)
		{
			// cursor
			{
				// Switches the cursor text between the indicator and empty once every CursorRate
				// seconds.
				if (_lastCursor + CursorRate < Time.time)
				{
					_lastCursor = Time.time;
					_cursorText = (_cursorText == string.Empty) ? CURSOR_INDICATOR : string.Empty;
				}
			}

			if(_keyboard.active)
			{
				// A _maxChars of 0 means no limit; longer text is cut back to its first _maxChars
				// characters.
				if ((_maxChars != 0) && (_keyboard.text.Length > _maxChars))
				{
					_keyboard.text = _keyboard.text.Substring(0, _maxChars);
				}

				if (updateCallback != null)
				{
					updateCallback(_keyboard.text, _cursorText);
				}
			}
			else
			{
				// check for keyboard done
				if(_keyboard.done == true)
				{
					if(_keyboard.wasCanceled == true)
					{
						cancelKeyboard();
					}
					else
					{
						completeKeyboard();
					}
				}
			}
		}
	}
}
