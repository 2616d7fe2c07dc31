// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the first enabled event system is
// current; each frame it lets its first active input module process input. Nothing is drawn, so
// a raycast hits nothing and no object is ever under the pointer or selected.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static List<EventSystem> _eventSystems = new List<EventSystem>();

        public static EventSystem current
        {
            get { return _eventSystems.Count > 0 ? _eventSystems[0] : null; }
        }

        public int pixelDragThreshold { get; set; } = 10;

        public GameObject currentSelectedGameObject
        {
            get { return null; }
        }

        public BaseInputModule currentInputModule
        {
            get
            {
                foreach (BaseInputModule module in GetComponents<BaseInputModule>())
                {
                    if (module.IsActive())
                    {
                        return module;
                    }
                }
                return null;
            }
        }

        public bool IsPointerOverGameObject()
        {
            return false;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _eventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            _eventSystems.Remove(this);
            base.OnDisable();
        }

        protected virtual void Update()
        {
            if (current != this)
            {
                return;
            }
            BaseInputModule module = currentInputModule;
            if (module != null)
            {
                module.Process();
            }
        }
    }
}
