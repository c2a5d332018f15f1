/*
 * A brush-colour control that opens and closes a DlgColorPicker panel and receives its picked
 * colour. It also has a transparency toggle that sets alpha to halfTransparentValue or 1. Every
 * change is reported through OnColorChange and shown on outlineColorImage. The picker is
 * re-registered with NewChangeColor each time the panel opens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Shell.UI
{
    public class DlgSetPaintingColor : MonoBehaviour
    {
        public Action<Color> OnColorChange;
        public Image outlineColorImage;
        private Color _color = Color.yellow;

        [SerializeField]
        private Toggle toggleAlpha;
        private bool isAlphaEnable = true;

        public GameObject selectColorPanel; // 调色面板
        public GameObject selectedImage;    // 当调色面板显示时， 该物体显示

        /// <summary>
        /// Alpha used while the transparency toggle is on.
        /// </summary>
        public float halfTransparentValue = 0.1f;

        void Awake()
        {
            if (toggleAlpha)
            {
                toggleAlpha.onValueChanged.AddListener(OnAlphaTogChange);
            }
        }

        public void OnOpenColorPanel()
        {
            if (selectColorPanel.activeInHierarchy)
            {
                selectedImage?.SetActive(false);
                selectColorPanel.SetActive(false);
            }
            else
            {
                selectedImage?.SetActive(true);
                selectColorPanel.SetActive(true);

                DlgColorPicker colorPicker = selectColorPanel.GetComponent<DlgColorPicker>();
                if (colorPicker)
                {
                    // Passing false keeps the picker's local layout when it is placed under this
                    // object.
                    colorPicker.transform.SetParent(transform, false);
                    // 回调接口
                    colorPicker.GetColor(NewChangeColor);
                }
            }
        }

        public void EnableTransparentSet(bool enable)
        {
            isAlphaEnable = enable;
        }

        // 透明笔
        private void OnAlphaTogChange(bool isOn)
        {
            // After EnableTransparentSet(false), toggle changes are ignored entirely: no alpha
            // change, no event and no display update.
            if (!isAlphaEnable)
            {
                return;
            }

            if (isOn)
            {
                _color.a = halfTransparentValue;
            }
            else
            {
                _color.a = 1;
            }

            if (OnColorChange != null)
            {
                OnColorChange(_color);
            }

            outlineColorImage.color = _color;
        }

        private void NewChangeColor(Color32 color32)
        {
            Color color = color32;
            // Alpha is forced to 1, so a picked colour is opaque whatever state the transparency
            // toggle is in.
            color.a = 1;
            _color = color;

            if (OnColorChange != null)
            {
                OnColorChange(color);
            }

            outlineColorImage.color = color;

            // Hides only the marker; the picker hides its own panel after reporting.
            selectedImage?.SetActive(false);
        }
    }
}
