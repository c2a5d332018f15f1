// Stands in for Unity's UnityEngine.UI.CanvasScaler: keeps the resolution the UI was laid out for, and keeps a screen-space root canvas the size of the screen.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);

        protected virtual void Update()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.FitToScreen();
            }
        }
    }
}
