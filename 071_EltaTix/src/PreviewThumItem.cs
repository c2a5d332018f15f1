/*
 * Drives one thumbnail in the preview page selector. Awake finds the child widgets by path and
 * hooks the toggle, whose state sets the index colour and the image scale. SetupHoverEvent shows
 * the title on hover, shortened until it fits, and SetTexture sizes the image to a 112x82 box
 * scaled for the screen.
 */
using SylaTec;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    public class PreviewThumItem : MonoBehaviour
    {
        public Text indexText;
        public Text nameText;
        public RawImage image;
        public Image downloadFinishIcon;
        public Toggle toggle;

        public RectTransform nameBg;
        public RectTransform detailInfo;

        /// <summary>
        /// Thumbnail box size before ScreenResolutionHelper.ScaleRatio is applied.
        /// </summary>
        private Vector2 viewContentRect = new Vector2(112, 82);


        public RectTransform imageNodeTransorm;


        void Awake()
        {

            indexText = transform.Find("ImageNode/IndexNode/Index").GetComponent<Text>();
            imageNodeTransorm = transform.Find("ImageNode").GetComponent<RectTransform>();
            image = imageNodeTransorm.Find("Image").GetComponent<RawImage>();
            downloadFinishIcon = transform.Find("DownloadFinish").GetComponent<Image>();
            if (imageNodeTransorm)
            {

                var rect = downloadFinishIcon.GetComponent<RectTransform>();
                // Offsets the download icon by half the width and height difference between the
                // image node and the icon, e.g. 112x82 and 20x20 give (46, 31).
                rect.anchoredPosition3D = new Vector3((imageNodeTransorm.rect.width - rect.rect.width) / 2, (imageNodeTransorm.rect.height - rect.rect.height) / 2, 0f);
            }

            detailInfo = transform.Find("Mask/DetailInfo").GetComponent<RectTransform>();
            nameText = transform.Find("Mask/DetailInfo/Title").GetComponent<Text>();
            nameBg = transform.Find("Mask/NameBg").GetComponent<RectTransform>();
            toggle = transform.GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(OnValueChanged);
        }

        public void SetupHoverEvent(PreviewBase.ItemEntity entity)
        {
            UIEventListen.Get(nameBg?.gameObject).onEnter = (_) =>
            {
                nameBg.GetComponent<CanvasGroup>().alpha = 0f;
                detailInfo?.gameObject.SetActive(true);

                // Starts at 30 and cuts one less on each pass until the title text's preferred
                // height is at most 37.
                int step = 30;
                bool recalc = false;
                do
                {
                    nameText.text = StrHelper.CutString(entity.title, step);
                    recalc = nameText.preferredHeight > 37f;
                    step--;
                }
                while (recalc);
            };

            UIEventListen.Get(nameBg?.gameObject).onExit = (_) =>
            {
                // Leaving restores the name background to 0.8 alpha and hides the details.
                nameBg.GetComponent<CanvasGroup>().alpha = 0.8f;
                detailInfo?.gameObject.SetActive(false);
            };
        }

        void OnValueChanged(bool check)
        {
            if (check)
            {
                indexText.color = new Color(246f / 255f, 0.7734375f, 53f / 255f, 1f);
                imageNodeTransorm.localScale = Vector3.one;
            }
            else
            {
                indexText.color = Color.white;
                // Unselected thumbnails shrink to 95%, and the selected one is shown at full scale
                // with a coloured index.
                imageNodeTransorm.localScale = new Vector3(0.95f, 0.95f, 1f);
            }
        }

        public void SetTexture(Texture tex)
        {

            int scaleRatio = ScreenResolutionHelper.ScaleRatio;

            var rectTransform = image.GetComponent<RectTransform>();
            // With ScaleRatio 2 the box is 224x164.
            rectTransform.sizeDelta = RCUtil.ContentSizeCover(new Vector2(tex.width, tex.height), viewContentRect * scaleRatio);
            image.texture = tex;
        }
    }
}
