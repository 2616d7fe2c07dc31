/*
 * Sets one IMGUI colour channel for the span of a using block and puts the saved value back on
 * Dispose. The constructor records which channel it changed, so Dispose restores that same one.
 * Nested instances must be disposed in reverse order.
 */
using System;
using System.Linq;
using UnityEngine;

public class PushColor : IDisposable
{
	public enum ColorTarget
	{
		Content,
		Background,
		All
	}

	private Color _oldColor;
	private ColorTarget _colorTarget;

	public PushColor(Color inColor, ColorTarget inTarget = ColorTarget.All)
	{
		_colorTarget = inTarget;
		switch (inTarget)
		{
			case ColorTarget.Background:
				_oldColor = GUI.backgroundColor;
				GUI.backgroundColor = inColor;
				break;
			case ColorTarget.Content:
				// The saved value comes from GUI.contentColor and is restored into GUI.contentColor.
				_oldColor = GUI.contentColor;
				GUI.contentColor = inColor;
				break;
			case ColorTarget.All:
				_oldColor = GUI.color;
				GUI.color = inColor;
				break;
		}
	}

	public void Dispose()
	{
		switch(_colorTarget)
		{
			case ColorTarget.Background:
				GUI.backgroundColor = _oldColor;
				break;
			case ColorTarget.Content:
				GUI.contentColor = _oldColor;
				break;
			case ColorTarget.All:
				GUI.color = _oldColor;
				break;
		}
	}
}
