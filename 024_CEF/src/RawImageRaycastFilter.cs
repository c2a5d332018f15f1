using UnityEngine;
using UnityEngine.UI;

namespace CEF
{
    /// <summary>
    /// Lets UI raycasts through the see-through parts of a word card: a point on the RawImage counts only
    /// where the page's pixel there is not fully transparent (nothing counts before the page has a texture).
    /// </summary>
    [RequireComponent(typeof(RawImage))]
    public class RawImageRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
    {
        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            var image = GetComponent<RawImage>();
            var texture = image.texture as Texture2D;
            var rectTransform = transform as RectTransform;
            Vector2 local;
            if (texture == null || rectTransform == null
                || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, sp, eventCamera, out local))
            {
                return false;
            }
            Rect rect = rectTransform.rect;
            Rect uv = image.uvRect;
            // The uv rect maps the image onto the texture (the web views flip it upside down: height -1).
            float u = uv.x + (local.x - rect.x) / rect.width * uv.width;
            float v = uv.y + (local.y - rect.y) / rect.height * uv.height;
            return texture.GetPixelBilinear(Mathf.Repeat(u, 1f), Mathf.Repeat(v, 1f)).a > 0f;
        }
    }
}
