using PriviZo.FlyingText3D;
using System;
using UnityEngine;
using UnityEngine.UI;
using MultiLanguage;
using SylaTec;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgtexttip.ab")]
    internal class DlgTextTip : DlgBase
    {
        private static DlgTextTip dlgTextTip = null;
 
        private RectTransform rectTransContainer;
        private RectTransform rectText;
        private Text text;
        private float maxWidth=200.0f;

        public static DlgTextTip ShowTip(string tipText,TextAnchor textAnchor = TextAnchor.MiddleCenter)
        {
            if (dlgTextTip == null)
            {
                dlgTextTip=UIManager.Instance.Open<DlgTextTip>();
            }

            if (dlgTextTip != null)
            {
                dlgTextTip.SetTipText(tipText, textAnchor);
            }

            return dlgTextTip;
        }

        protected override void OnEnter()
        {
            base.OnEnter();

            IsAutoClose = true;

            rectTransContainer = transform.Find("Container") as RectTransform;
            rectText = rectTransContainer.Find("Text") as RectTransform;
            text = rectText.GetComponent<Text>();
        }

        protected override void OnExit()
        {
            base.OnExit();
        }

        /// <summary>
        /// 设置提示信息
        /// </summary>
        public void SetTipText(string tipText, TextAnchor textAnchor)
        {
            tipText = MultiLanguageManager.Instance.GetStringByID(tipText);

            string trimmedString = tipText;
            var tagDatas = PriviZo.FlyingText3D.CmdRichText.ParseString(ref trimmedString);
            if (tagDatas != null)
            {
                for (int i = 0; i < tagDatas.Count; i++)
                {
                    var tagData = tagDatas[i];
                    if (tagData.tagType == RichTextTagType.Size)
                    {

                        if (!string.IsNullOrEmpty(tagData.value))
                        {
                            string value = (int.Parse(tagData.value) * ScreenResolutionHelper.ScaleRatio).ToString();
                            tipText = tipText.Replace(tagData.value, value);
                        }
                    }
                }
            }

            if (text != null)
            {
                text.text = tipText;
                text.alignment = textAnchor;
            }

            AdapteShowRect();
        }

        void AdapteShowRect()
        {
            int ratio = (ScreenResolutionHelper.ScaleRatio);
            TextGenerator context = new TextGenerator();
            TextGenerationSettings settings = text.GetGenerationSettings(Vector2.zero);
            float width = context.GetPreferredWidth(text.text, settings);
            if (width >= maxWidth * ratio)
            {
                width = maxWidth * ratio;
            }
            settings = text.GetGenerationSettings(new Vector2(width, 0));
            float height = context.GetPreferredHeight(text.text, settings);

            rectText.sizeDelta = new Vector2(width, height);
            Vector2 textPos = new Vector2(Mathf.RoundToInt(width / 2f) + 15 * ratio, -Mathf.RoundToInt(height / 2) - 8 * ratio);
            rectText.anchoredPosition = textPos;
            rectTransContainer.sizeDelta = new Vector2(width + 30 * ratio, height + 20 * ratio);

            RefreshPos();
        }

        public void RefreshPos()
        {
            RefreshPos(Input.mousePosition, new Vector2(-4, 24));
        }

        public void RefreshPos(Vector2 screenPos, Vector2 posOffset)
        {
            float posX = screenPos.x + posOffset.x;
            float posY = screenPos.y - Screen.height - posOffset.y;

            if (Screen.width - posX < rectTransContainer.rect.width)
            {
                posX -= rectTransContainer.rect.width;
            }

            if (posOffset.y + rectTransContainer.rect.height > screenPos.y)
            {
                posY = screenPos.y - Screen.height + rectTransContainer.rect.height;
            }
            SetTipPosition(new Vector2(posX, posY));
        }
        
        public void SetTipPosition(Vector3 position)
        {
            position.x = (int)RegularPos(position.x, rectTransContainer.sizeDelta.x);
            position.y = (int)RegularPos(position.y, rectTransContainer.sizeDelta.y);
            rectTransContainer.anchoredPosition = position;
        }

        private float RegularPos(float pos, float length)
        {
            int size = Mathf.FloorToInt(length);
            int remainder = size % 2;
            if (Mathf.Approximately(size, length) && remainder == 0)
            {
                return Mathf.RoundToInt(pos);
            }

            if (remainder == 1)
            {
                size--;
            }
            return Mathf.FloorToInt(pos) + (length - size) * 0.5f;
        }

    }

}
