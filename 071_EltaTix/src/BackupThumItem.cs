using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// Represents one page thumbnail in a toggle group. It loads an image from a path, sizes it to
    /// a 92 by 58 view box scaled by the screen ratio, and shrinks the image node slightly when its
    /// toggle is off.
    /// </summary>
    public class BackupThumItem
    {
        public RawImage imageView;
        public Toggle toggle;
        public RectTransform imageNode;
        private Transform transform;

        private Vector2 viewContentRect = new Vector2(92, 58);

        public BackupThumItem(Transform transform)
        {
            this.transform = transform;
            this.imageNode = transform.Find("ImageNode").GetComponent<RectTransform>();
            this.imageView = imageNode.Find("Image").GetComponent<RawImage>();
            this.toggle = transform.GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(OnValueChanged);
        }

        /// <summary>
        /// A checked toggle shows the node at full size and an unchecked one at 95 percent, so the
        /// selected thumbnail stands out.
        /// </summary>
        void OnValueChanged(bool check)
        {
            if (check)
            {
                imageNode.localScale = Vector3.one;
            }
            else
            {
                imageNode.localScale = new Vector3(0.95f, 0.95f, 1);
            }
        }

        /// <summary>
        /// When the texture cannot be loaded, only an error is logged and the thumbnail keeps its
        /// previous texture.
        /// </summary>
        public void SetImageTexture(string path)
        {
            Texture2D texture2D = FileIOHelper.GetTexture(path);
            if (texture2D != null)
            {
                SetTexture(texture2D);
            }
            else
            {
                Debug.LogError("image is null : " + path);
            }
        }

        public void SetTexture(Texture tex)
        {
            int ratio = ScreenResolutionHelper.ScaleRatio;
            RectTransform rectTransform = imageView.GetComponent<RectTransform>();
            // The size comes from the texture's pixel size and the view box times the ratio. For
            // example, ratio 2 gives a 184 by 116 box.
            rectTransform.sizeDelta = RCUtil.ContentSizeCover(new Vector2(tex.width, tex.height), viewContentRect * ratio);
            this.imageView.texture = tex;
        }
    }
}
