using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Something in the world that takes taps (a sprite, a worker slot). While enabled it is registered
/// with the input module, which keeps its targets in ascending Priority.
/// </summary>
public abstract class AbstractInteractTarget : MonoBehaviour
{
	/// <summary>
	/// True when a tap this target takes goes no further.
	/// </summary>
	public abstract bool ConsumeInput { get; }

	public abstract int Priority { get; }

	/// <summary>
	/// Screen distance from the pointer position.
	/// </summary>
	public abstract float Distance(Vector2 pos);

	/// <summary>
	/// True when this target takes the pointer rather than best, the best target so far (or null).
	/// </summary>
	public abstract bool ProcessInput(AbstractInteractTarget best);

	public abstract void OnPointerDown(PointerEventData eventData);

	public abstract void OnPointerReleased(PointerEventData eventData);

	protected virtual void OnEnable()
	{
		if (CustomStandaloneInputModule.current != null)
		{
			CustomStandaloneInputModule.current.AddInteractTarget(this);
		}
	}

	protected virtual void OnDisable()
	{
		if (CustomStandaloneInputModule.current != null)
		{
			CustomStandaloneInputModule.current.RemoveInteractTarget(this);
		}
	}
}
