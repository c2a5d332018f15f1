/*
 * Keeps a UI Text within its rect width by cutting characters from the end of the stored content
 * and adding an ellipsis until the measured width fits. SetTextContent stores the full content and
 * fits it at once. Every later change of the rect's size fits again from the full content, so
 * widening brings characters back. Awake has to run first to cache the RectTransform and Text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace EltaTix
{
    /// <summary>
    /// 设置Text内容超出后显示出省略号
    /// </summary>
    class TextContentAdapter : MonoBehaviour
    {
        private RectTransform rectTrans = null;
        private Text text;
        /// <summary>
        /// Full, untrimmed text; each fit starts from it, never from the shortened text shown.
        /// </summary>
        public string textContent = string.Empty;
        private void Awake()
        {
            rectTrans = this.transform as RectTransform;
            text = this.transform.GetComponent<Text>();
        }

        private void OnRectTransformDimensionsChange()
        {
            AdaptTextContent();
        }

        private void AdaptTextContent()
        {
            // Skipped when the object is inactive, the rect has no width, there is no Text, or the
            // content is empty.
            if (this.gameObject.activeSelf && rectTrans.rect.width > 0f && text != null && !string.IsNullOrEmpty(textContent))
            {
                TextGenerator textGenerator = new TextGenerator();
                // Zero extents let the generator measure the text's unconstrained width.
                TextGenerationSettings textGenerationSettings = text.GetGenerationSettings(Vector2.zero);
                string ellipsis = "...";
                ReplaceEllipsis(textGenerator, textGenerationSettings, textContent, textContent, ellipsis);
            }
        }

        private void ReplaceEllipsis(TextGenerator textGenerator, TextGenerationSettings textTitleSetting, string targetContent, string originalContent, string ellipsis)
        {
            try
            {
                // Dividing by pixelsPerUnit turns the generator's pixel width into the rect's
                // units.
                float width = textGenerator.GetPreferredWidth(targetContent, textTitleSetting) / text.pixelsPerUnit;
                if (width <= rectTrans.rect.width)
                {
                    text.text = targetContent;
                    return;
                }

                //超过了显示宽度，需要将targetContent缩减。
                if (originalContent.Length >= 1)
                {
                    originalContent = originalContent.Remove(originalContent.Length - 1, 1);
                }
                else if (ellipsis.Length >= 1)
                {
                    ellipsis = ellipsis.Remove(ellipsis.Length - 1, 1);
                }
                targetContent = string.Format("{0}{1}", originalContent, ellipsis);
                ReplaceEllipsis(textGenerator, textTitleSetting, targetContent, originalContent, ellipsis);
            }
            catch (Exception ex)
            {
                // On an exception the last candidate is shown as it is.
                LogHelper.LogError(ex);
                text.text = targetContent;
            }
        }

        public void SetTextContent(string textContent)
        {
            this.textContent = textContent;
            AdaptTextContent();
        }
    }
}
