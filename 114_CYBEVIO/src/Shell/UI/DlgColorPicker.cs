/*
 * A colour swatch panel: toggles in color_TogList are paired by index with colorList. GetColor
 * stores one callback, replacing any earlier one. OnColorChange sends the colour of every toggle
 * that is on and then hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VLPaint3D.MultiLanguage;

namespace Shell.UI
{
    public class DlgColorPicker : MonoBehaviour
    {
        public delegate void callbackColor(Color32 color);
        private callbackColor callback;
        private Button btnClose;

        public List<Toggle> color_TogList;
        public List<Color> colorList;

        void Awake()
        {
            BindUI();
        }

        private void BindUI()
        {
        }

        private void InitLanguage()
        {
        }

        private void SetMultiLanguage(string path, string key)
        {
            // If the path is not found, the text is left unchanged.
            Text text = transform.Find(path)?.GetComponent<Text>();
            if (text)
            {
                text.text = MultiLanguageMgr.GetstringByKey(key);
            }
        }

        private bool enableAlphaSet = true;

        public void GetColor(callbackColor callback)
        {
            this.callback = callback;
        }

        public void OnClose()
        {
            if (gameObject.activeInHierarchy)
            {
                gameObject.SetActive(false);
            }
        }

        public void OnColorChange()
        {
            // colorList needs at least as many entries as color_TogList, and a callback must be
            // set; if several toggles are on, the callback fires once for each.
            for (int i = 0; i < color_TogList.Count; i++)
            {
                Toggle tog = color_TogList[i];
                if (tog.isOn)
                {
                    // Converting to Color32 scales each channel from 0–1 to 0–255.
                    callback((Color32)colorList[i]);
                }
            }

            this.gameObject.SetActive(false);
        }

        void OnDestroy()
        {
        }
    }
}
