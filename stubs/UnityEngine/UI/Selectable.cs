// Stand-in for UnityEngine.UI.Selectable, AnimationTriggers and Button (Unity UI): a selectable
// holds whether it is interactable and how it shows its state (nothing is shown); a button's
// onClick listeners run on a left click while it is active and interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public class AnimationTriggers
    {
        public string normalTrigger { get; set; } = "Normal";
        public string highlightedTrigger { get; set; } = "Highlighted";
        public string pressedTrigger { get; set; } = "Pressed";
        public string disabledTrigger { get; set; } = "Disabled";
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        Graphic _targetGraphic;

        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
        public AnimationTriggers animationTriggers { get; set; } = new AnimationTriggers();

        /// <summary>The target graphic as an Image; by default the Graphic on the same object.</summary>
        public Image image
        {
            get { return _targetGraphic as Image; }
            set { _targetGraphic = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            if (_targetGraphic == null)
            {
                _targetGraphic = GetComponent<Graphic>();
            }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
            set { _onClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && interactable)
            {
                _onClick.Invoke();
            }
        }
    }
}
