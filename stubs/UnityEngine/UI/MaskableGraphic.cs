// Stands in for Unity's UnityEngine.UI.MaskableGraphic: a Graphic that masks can clip; clipping is drawing, so it keeps nothing.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
        /// <summary>Hides the graphic when it lies outside clipRect; nothing is drawn here.</summary>
        public virtual void Cull(Rect clipRect, bool validRect)
        {
        }
    }
}
