using System;

/// <summary>
/// Names a popup for navigation analytics: opening it begins a navigation action under ID, and, with
/// onEnable, enabling it sends that action.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class NavigationIDAttribute : Attribute
{
	public string ID;
	public bool onEnable = true;
}
