/*
 * Keeps a tip element vertically aligned to the opaque edge of the "EditPanelBG" image inside an
 * enclosing "EditPanel". At the end of the first frame and on every window resize, it samples the
 * background's alpha under the midpoint of the tip's bottom edge. It steps one screen pixel at a
 * time, downward while the pixel is opaque or upward while it is transparent, then shifts
 * anchoredPosition by the step count plus padding. Sampling mirrors Image's alpha hit test: the
 * screen point is mapped into the rect, through sliced or tiled borders into sprite pixels, then
 * to texture coordinates. The result is compared with alphaHitTestMinimumThreshold.
 */
using System.Collections;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [RequireComponent(typeof(RectTransform))]
    class MenuBarTipAdjustScreen : MonoBehaviour
    {
        const float Spacing = 1;
        /// <summary>
        /// Added to the signed step count when the position is moved.
        /// </summary>
        public float padding = 2;

        RectTransform rectTransform { get { return _rectTran ?? (_rectTran = GetComponent<RectTransform>()); } }
        Vector3[] points { get { return _points ?? (_points = new Vector3[4]); } }
        private RectTransform _rectTran = null;
        private Vector3[] _points = null;
        private Image _editPanelImg = null;

        void OnEnable()
        {
            // The search starts at this object itself and walks up through its parents.
            Transform editPanelGo = FindParent(rectTransform, "EditPanel");
            if (editPanelGo!=null) {
                Transform editPanelBgGo = editPanelGo.Find("EditPanelBG");
                if (editPanelBgGo != null) {
                    _editPanelImg = editPanelBgGo.GetComponent<Image>();
                }
            }

            // Waits for the end of the frame, so the first adjustment reads corners after that
            // frame's layout.
            StartCoroutine(DelayAdjust());
            // Subscribed on every enable and removed in OnDisable.
            global::WinWindow.OnWindowSizeChange += OnWindowSizeChange;
        }

        void OnDisable()
        {
            global::WinWindow.OnWindowSizeChange -= OnWindowSizeChange;
        }

        IEnumerator DelayAdjust()
        {
            yield return new WaitForEndOfFrame();
            AdjustScreen();
        }

        void OnWindowSizeChange(int width, int height)
        {
            AdjustScreen();
        }

        void AdjustScreen()
        {
            if (_editPanelImg == null) { return;}
            
            // Only thresholds in (0, 1] are handled. At 0 or below every pixel passes, and above 1
            // none does, so there would be no edge to find.
            if (_editPanelImg.alphaHitTestMinimumThreshold <= 0) return;

            if (_editPanelImg.alphaHitTestMinimumThreshold > 1) return;

            rectTransform.GetWorldCorners(points);
            // Corners 0 and 3 are bottom-left and bottom-right, so center is the middle of the
            // bottom edge in screen pixels.
            var a = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, points[0]);
            var b = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, points[3]);
            var center = (b + a) * .5f;

            if (center.x < 0 || center.x > Screen.width) return;

            float sign = 0;
            bool isError;

            // If three pixels at and below center are opaque and the fourth is not, sign ends at
            // -3.
            if (IsRaycastLocationValid(center, out isError) && !isError)
            {
                //Find the direction that is valid (near to the bottom)
                sign--;
                center.y--;

                while (center.y >= 0 && IsRaycastLocationValid(center,out isError) && !isError)
                {
                    sign--;
                    center.y--;
                }

            }
            else
            {
                //Find the direction that is valid (near to the top)
                sign++;
                // Otherwise the search steps upward while pixels are transparent, stopping at an
                // opaque pixel or the top of the screen.
                center.y++;

                while (center.y <= Screen.height && !IsRaycastLocationValid(center, out isError) && !isError)
                {
                    sign++;
                    center.y++;
                }
            }

            // The screen-pixel count is added directly to anchoredPosition. For example, sign -3
            // with padding 2 moves the tip by -1.
            rectTransform.anchoredPosition += new Vector2(0, sign + padding);
        }

        bool IsRaycastLocationValid(Vector2 screenPoint, out bool isError)
        {
            isError = false;
            var rt = _editPanelImg.rectTransform;

            Vector2 local;
            // A point that cannot be projected onto the image plane counts as transparent.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, screenPoint, CameraManager.UICamera, out local))
                return false;

            var rect = _editPanelImg.GetPixelAdjustedRect();
            // Convert to have lower left corner as reference point.
            local.x += rt.pivot.x * rect.width;
            // Shifts by the pivot so the origin is the rect's lower-left corner.
            local.y += rt.pivot.y * rect.height;

            local = MapCoordinate(local, rect);

            var sprite = ImgActiveSprite();
            var spriteRect = sprite.textureRect;

            // Fractions within the sprite's rect. They are then interpolated into its texture rect
            // and divided by the texture size to give the UV for GetPixelBilinear.
            var sX = local.x / spriteRect.width;
            var sY = local.y / spriteRect.height;

            // Convert to texture space.
            float x = Mathf.Lerp(spriteRect.x, spriteRect.xMax, sX) / sprite.texture.width;
            float y = Mathf.Lerp(spriteRect.y, spriteRect.yMax, sY) / sprite.texture.height;

            try
            {
                // GetPixelBilinear throws a UnityException when the texture is not readable.
                return sprite.texture.GetPixelBilinear(x, y).a >= _editPanelImg.alphaHitTestMinimumThreshold;
            }
            catch (UnityException e)
            {
                Debug.LogError("Using alphaHitTestMinimumThreshold greater than 0 on Image whose sprite texture cannot be read. " + e.Message + " Also make sure to disable sprite packing for this sprite.", this);
                isError = true;
                // Returning true with isError set stops both search loops.
                return true;
            }
        }

        Transform FindParent(Transform tran, string name)
        {
            while (tran != null)
            {
                if (tran.name == name)
                {
                    return tran;
                }
                tran = tran.parent;
            }
            return null;
        }

        Vector2 MapCoordinate(Vector2 local, Rect rect)
        {
            var sprite = ImgActiveSprite();
            Rect spriteRect = ImgActiveSprite().rect;
            // Simple and Filled images scale proportionally. In a 200-wide rect with a 100-pixel
            // sprite, local x 50 maps to 25.
            if (_editPanelImg.type == Image.Type.Simple || _editPanelImg.type == Image.Type.Filled)
                return new Vector2(local.x * spriteRect.width / rect.width, local.y * spriteRect.height / rect.height);

            Vector4 border = sprite.border;
            // Sprite borders are in pixels, and dividing by pixelsPerUnit converts them to rect
            // units.
            Vector4 adjustedBorders = GetAdjustedBorders(border / _editPanelImg.pixelsPerUnit, rect, _editPanelImg.rectTransform);

            for (int i = 0; i < 2; i++)
            {
                // Points inside the left or bottom border map one to one.
                if (local[i] <= adjustedBorders[i])
                    continue;

                // Points inside the right or top border shift by the size difference, so they land
                // in the sprite's far border.
                if (rect.size[i] - local[i] <= adjustedBorders[i + 2])
                {
                    local[i] -= (rect.size[i] - spriteRect.size[i]);
                    continue;
                }

                if (_editPanelImg.type == Image.Type.Sliced) { 
                    // Sliced images stretch the middle section linearly between the borders.
                    float t = Mathf.InverseLerp(adjustedBorders[i], rect.size[i] - adjustedBorders[i + 2], local[i]);
                    local[i] = Mathf.Lerp(border[i], spriteRect.size[i] - border[i + 2], t);
                    continue;
                }

                // Tiled images wrap the middle section with Repeat, then add the near border back.
                local[i] -= adjustedBorders[i];
                local[i] = Mathf.Repeat(local[i], spriteRect.size[i] - border[i] - border[i + 2]);
                local[i] += border[i];
            }

            return local;
        }

        Vector4 GetAdjustedBorders(Vector4 border, Rect adjustedRect, RectTransform rt)
        {
            Rect originalRect = rt.rect;

            for (int axis = 0; axis <= 1; axis++)
            {
                float borderScaleRatio;

                // The adjusted rect (adjusted for pixel correctness)
                // may be slightly larger than the original rect.
                // Adjust the border to match the adjustedRect to avoid
                // small gaps between borders.
                if (originalRect.size[axis] != 0)
                {
                    borderScaleRatio = adjustedRect.size[axis] / originalRect.size[axis];
                    border[axis] *= borderScaleRatio;
                    border[axis + 2] *= borderScaleRatio;
                }

                // If the rect is smaller than the combined borders, then there's not room for the borders at their normal size.
                // In order to avoid artefacts with overlapping borders, we scale the borders down to fit.
                float combinedBorders = border[axis] + border[axis + 2];
                if (adjustedRect.size[axis] < combinedBorders && combinedBorders != 0)
                {
                    borderScaleRatio = adjustedRect.size[axis] / combinedBorders;
                    border[axis] *= borderScaleRatio;
                    border[axis + 2] *= borderScaleRatio;
                }
            }
            // Returns the borders in rect units, with left and bottom in x and y and right and top
            // in z and w.
            return border;
        }

        Sprite ImgActiveSprite()
        {
            return _editPanelImg.overrideSprite == null ? _editPanelImg.sprite : _editPanelImg.overrideSprite;
        }
    }
}
