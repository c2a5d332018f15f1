// Stands in for Unity's UnityEngine.BillboardRenderer: renders a billboard asset (nothing is drawn).
namespace UnityEngine
{
    public sealed class BillboardRenderer : Renderer
    {
    }
}
