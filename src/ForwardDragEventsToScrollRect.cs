/*
 * Lets an object that takes pointer events still scroll its ScrollRect. Begin-drag, drag and
 * end-drag events are consumed here and re-sent to the ScrollRect. _isDragging decides what a
 * pointer-up means: after a drag it is swallowed and no click is allowed, otherwise it is a plain
 * release relayed to the other pointer-up handlers on this object and its children.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
 public class ForwardDragEventsToScrollRect : MonoBehaviour, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	[SerializeField]
	private ScrollRect _scrollRect;
	public ScrollRect scrollRect
	{
		get { return _scrollRect; }
		set { _scrollRect = value; }
	}

	private void Start()
	{
		if(!_scrollRect)
		{
			// The search starts at the parent, so a ScrollRect on this object itself is not
			// picked.
			_scrollRect = transform.parent.GetComponentInParent<ScrollRect>();
		}
	}

	
	// There can be more than one on child objects.
	IPointerExitHandler[] _pointerExitHandler;
	IPointerExitHandler[] pointerExitHandlers
	{
		get
		{
			// Cached on first access; handlers added afterwards are not picked up.
			return _pointerExitHandler ?? (_pointerExitHandler = gameObject.GetComponentsInChildren<IPointerExitHandler>());
		}
	}

	IPointerUpHandler[] _pointerUpHandler;
	IPointerUpHandler[] pointerUpHandlers
	{
		get
		{
			return _pointerUpHandler ?? (_pointerUpHandler = gameObject.GetComponentsInChildren<IPointerUpHandler>());
		}
	}

	bool _isDragging;

	private void OnDisable()
	{
		_isDragging = false;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if(_isDragging)
		{
			eventData.Use();
			eventData.eligibleForClick = false;
		}
		else
		{
			InvokePointerUp(eventData);
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if(scrollRect)
		{
			eventData.Use();
			ExecuteEvents.beginDragHandler(scrollRect, eventData);
			// While invokeWhenDrag is set, every drag step also sends pointer-up and pointer-exit
			// to the child handlers.
			if(invokeWhenDrag)
			{
				InvokePointerUpAndExit(eventData);

			}
		}

		_isDragging = true;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if(scrollRect)
		{
			eventData.Use();
			ExecuteEvents.dragHandler(scrollRect, eventData);
			if(invokeWhenDrag)
			{
				InvokePointerUpAndExit(eventData);
			}
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if(scrollRect)
		{
			eventData.Use();
			ExecuteEvents.endDragHandler(scrollRect, eventData);
			InvokePointerExit(eventData);
		}

		_isDragging = false;
	}

	public bool invokeWhenDrag = true;

	private void InvokePointerUp(PointerEventData eventData)
	{
		if(pointerUpHandlers != null)
		{
			for(int i = 0; i < pointerUpHandlers.Length; i++)
			{
				// GetComponentsInChildren includes this object, so it skips itself rather than
				// calling its own OnPointerUp again.
				if(pointerUpHandlers[i] != this)
				{
					pointerUpHandlers[i].OnPointerUp(eventData);
				}
			}
		}
	}

	private void InvokePointerExit(PointerEventData eventData)
	{
		if(pointerExitHandlers != null)
		{
			for(int i = 0; i < pointerExitHandlers.Length; i++)
			{
				pointerExitHandlers[i].OnPointerExit(eventData);
			}
		}
	}

	private void InvokePointerUpAndExit(PointerEventData eventData)
	{
		InvokePointerUp(eventData);
		InvokePointerExit(eventData);
	}
}
