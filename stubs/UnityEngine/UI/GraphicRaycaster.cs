// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity UI): nothing is drawn, so a raycast against
// the graphics finds nothing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
        }
    }
}
