/*
 * A UI Graphic that draws nothing: its mesh is emptied and dirty marking is ignored.
 */
using UnityEngine.UI;

public class NonDrawingGraphic : Graphic {

    public override void SetMaterialDirty() { return; }

    public override void SetVerticesDirty() { return; }

    protected override void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
}
