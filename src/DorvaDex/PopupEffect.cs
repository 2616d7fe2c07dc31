/*
 * A base popup effect whose Appear does nothing and whose Disappear invokes the callback at once.
 * Both methods are virtual so subclasses can replace them.
 */
using UnityEngine;

namespace DorvaDex
{
    public class PopupEffect : MonoBehaviour
    {
        public delegate void CallbackPopup();

        public virtual void Appear()
        {
        }

        public virtual void Disappear(CallbackPopup callback)
        {
            callback();
        }
    }
}
