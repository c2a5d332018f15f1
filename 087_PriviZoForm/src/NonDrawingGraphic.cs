/*
 * A UI Graphic that marks nothing dirty and builds no mesh, so it draws nothing.
 */
using UnityEngine.UI;
using UnityEngine;

namespace PriviZo.Form
{
public class NonDrawingGraphic : Graphic
{
    public override void SetMaterialDirty()
    {
    }

    public override void SetVerticesDirty()
    {
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
    }
}
}
