// Stand-in for the input modules of UnityEngine.EventSystems (Unity UI): BaseInputModule,
// PointerInputModule and StandaloneInputModule. The mouse pointer's data is gathered each frame
// from Input and a raycast; nothing is drawn, so the raycast hits nothing and no press, click or
// drag is ever sent to an object.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
        [NonSerialized] protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();

        protected EventSystem eventSystem
        {
            get { return GetComponent<EventSystem>(); }
        }

        public abstract void Process();

        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
        {
            foreach (RaycastResult candidate in candidates)
            {
                if (candidate.gameObject != null)
                {
                    return candidate;
                }
            }
            return new RaycastResult();
        }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;
        public const int kMouseRightId = -2;
        public const int kMouseMiddleId = -3;

        [NonSerialized] Dictionary<int, PointerEventData> _pointerData = new Dictionary<int, PointerEventData>();
        [NonSerialized] readonly MouseState _mouseState = new MouseState();

        public class MouseButtonEventData
        {
            public PointerEventData.FramePressState buttonState;
            public PointerEventData buttonData;
        }

        protected class ButtonState
        {
            public PointerEventData.InputButton button { get; set; }
            public MouseButtonEventData eventData { get; set; }
        }

        protected class MouseState
        {
            List<ButtonState> _trackedButtons = new List<ButtonState>();

            public ButtonState GetButtonState(PointerEventData.InputButton button)
            {
                ButtonState state = _trackedButtons.Find(b => b.button == button);
                if (state == null)
                {
                    state = new ButtonState { button = button, eventData = new MouseButtonEventData() };
                    _trackedButtons.Add(state);
                }
                return state;
            }

            public void SetButtonState(PointerEventData.InputButton button, PointerEventData.FramePressState stateForMouseButton, PointerEventData data)
            {
                ButtonState state = GetButtonState(button);
                state.eventData.buttonState = stateForMouseButton;
                state.eventData.buttonData = data;
            }
        }

        /// <summary>The data kept for a pointer id; true when create made it now.</summary>
        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (!_pointerData.TryGetValue(id, out data) && create)
            {
                data = new PointerEventData(eventSystem);
                _pointerData.Add(id, data);
                return true;
            }
            return false;
        }

        protected void CopyFromTo(PointerEventData from, PointerEventData to)
        {
            to.position = from.position;
            to.delta = from.delta;
            to.scrollDelta = from.scrollDelta;
            to.pointerCurrentRaycast = from.pointerCurrentRaycast;
        }

        protected static PointerEventData.FramePressState StateForMouseButton(int buttonId)
        {
            bool pressed = Input.GetMouseButtonDown(buttonId);
            bool released = Input.GetMouseButtonUp(buttonId);
            if (pressed && released)
            {
                return PointerEventData.FramePressState.PressedAndReleased;
            }
            if (pressed)
            {
                return PointerEventData.FramePressState.Pressed;
            }
            return released ? PointerEventData.FramePressState.Released : PointerEventData.FramePressState.NotChanged;
        }

        protected virtual MouseState GetMousePointerEventData()
        {
            return GetMousePointerEventData(0);
        }

        /// <summary>The left button's pointer data from the mouse position and a raycast.</summary>
        protected virtual MouseState GetMousePointerEventData(int id)
        {
            // Tracks only the left button and leaves delta and scrollDelta at zero. Unity's module
            // also fills in the right and middle buttons, the movement since the last frame and
            // the mouse scroll delta.
            PointerEventData data;
            GetPointerData(kMouseLeftId, out data, true);
            data.Reset();
            data.position = Input.mousePosition;
            eventSystem.RaycastAll(data, m_RaycastResultCache);
            data.pointerCurrentRaycast = FindFirstRaycast(m_RaycastResultCache);
            m_RaycastResultCache.Clear();
            _mouseState.SetButtonState(PointerEventData.InputButton.Left, StateForMouseButton(0), data);
            return _mouseState;
        }

        /// <summary>Hover enter and exit: the raycast hits nothing here, so nothing is entered or left.</summary>
        protected virtual void ProcessMove(PointerEventData pointerEvent)
        {
        }
    }

    public class StandaloneInputModule : PointerInputModule
    {
        /// <summary>
        /// Gathers the mouse data and calls the empty ProcessMove. Unity's StandaloneInputModule
        /// also handles touches and sends keyboard or gamepad navigation (move, submit, cancel) to
        /// the selected object.
        /// </summary>
        public override void Process()
        {
            MouseState mouseData = GetMousePointerEventData();
            ProcessMove(mouseData.GetButtonState(PointerEventData.InputButton.Left).eventData.buttonData);
        }
    }
}
