// Stand-in for UnityEngine.EventSystems.ExecuteEvents (Unity UI): sends an event to the handlers
// on one GameObject, as the input modules do.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (handler, eventData) => handler.OnPointerClick((PointerEventData)eventData);
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (handler, eventData) => handler.OnBeginDrag((PointerEventData)eventData);
        public static EventFunction<IDragHandler> dragHandler { get; } = (handler, eventData) => handler.OnDrag((PointerEventData)eventData);
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (handler, eventData) => handler.OnEndDrag((PointerEventData)eventData);

        /// <summary>
        /// Calls functor on each component of target that implements T and is active and enabled
        /// (a plain Component always counts). True when one was found. A handler's exception is
        /// logged and the others still run.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            foreach (T handler in target.GetComponents<T>())
            {
                Behaviour behaviour = handler as Behaviour;
                if (behaviour == null || behaviour.isActiveAndEnabled)
                {
                    handlers.Add(handler);
                }
            }
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }
    }
}
