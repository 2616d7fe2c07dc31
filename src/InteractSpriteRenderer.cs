/*
 * Makes a world-space sprite tappable. If the object has no Button, Start adds an invisible
 * graphic and a Button that shares the same onClick event. As an interact target, it claims input
 * when the pointer falls inside the sprite's screen rectangle and is nearer its centre than the
 * current best target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InteractSpriteRenderer : AbstractInteractTarget
{
	SpriteRenderer renderer;
	public Button.ButtonClickedEvent onClick = new Button.ButtonClickedEvent();

	void Start()
	{
		renderer = GetComponent<SpriteRenderer>();
		if(this.GetComponent<Button>()==null)
		{
			this.gameObject.AddComponent<NonDrawingGraphic>();
			Button button = this.gameObject.AddComponent<Button>();
			button.transition = Selectable.Transition.None;
			button.onClick = onClick;
		}
	}

	public override bool ConsumeInput
	{
		get { return true; }
	}

	public override int Priority
	{
		get { return 0; }
	}

	public override float Distance(Vector2 pos)
	{
		return Vector2.Distance(Camera.main.WorldToScreenPoint(renderer.bounds.center), pos);
	}

	public override bool ProcessInput(AbstractInteractTarget best)
	{
		Vector2 pos = Input.mousePosition;
		return GetScreenBounds(Camera.main).Contains(pos) && (best == null || best.Distance(pos) > this.Distance(pos));
	}

	private float pointerDownTimeStamp;
	private Vector2 pointerDownPosition;
	public override void OnPointerDown(PointerEventData eventData)
	{
		pointerDownTimeStamp = Time.realtimeSinceStartup;
		pointerDownPosition = eventData.position;
	}

	public override void OnPointerReleased(PointerEventData eventData)
	{
		if(eventData.dragging) return;
		// A release counts as a tap only without dragging, within 0.25 s of the press and within
		// 0.0675 inch of the press point; at 400 dpi that is 27 pixels.
		if(Time.realtimeSinceStartup-pointerDownTimeStamp>0.25) return;
		if(Vector2.Distance(pointerDownPosition, eventData.position)>0.0675*Screen.dpi) return;
		onClick.Invoke();
	}
	
	Rect GetScreenBounds(Camera camera)
	{
		Vector2 min = camera.WorldToScreenPoint(renderer.bounds.min);
		Vector2 max = camera.WorldToScreenPoint(renderer.bounds.max);
		return new Rect(min.x, min.y, Mathf.Abs(min.x - max.x), Mathf.Abs(min.y - max.y));
	}
}
