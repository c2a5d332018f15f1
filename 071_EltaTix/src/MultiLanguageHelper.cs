/*
 * Binds a UI Text on the same GameObject to a key looked up in MultiLanguageManager and refreshes
 * it when the language changes. The component also runs in edit mode. In the editor outside play
 * mode, Awake only fills empty fields from the Text's current text and never uses the manager. At
 * runtime, Awake subscribes to OnLanguageChanged, and OnDestroy unsubscribes under the same
 * condition. The text comes from the key's translation, then from SimplifiedChineseContent, then
 * from the key itself.
 */
using MultiLanguage;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [ExecuteInEditMode]
    public class MultiLanguageHelper : MonoBehaviour
    {
        public string MultiLanguageKey;

        public string SimplifiedChineseContent;
        public bool IsAutoReduceFontSize = false;
        private Text content;
        public event Action OnSetContentEvent;
        /// <summary>
        /// In the editor outside play mode the key is only stored, and the text is not refreshed.
        /// </summary>
        public void UpdateLanguageKey(string languageKey)
        {
            MultiLanguageKey = languageKey;
            if (!IsEditorNotPlaying())
            {
                RefreshContent();
            }
        }

        // Use this for initialization
        void Awake()
        {
            content = gameObject.GetComponent<Text>();

            if (content == null)
            {
                Debug.LogError("this gameobject: " + gameObject.name + "dont have Text Compomnent but have " + GetType(), this);
            }
            else
            {
               // Seeds the key and the fallback content from whatever the Text shows, but only
               // when they are empty, so values already set are kept.
               if ( IsEditorNotPlaying() )
               {
                    if (string.IsNullOrEmpty(MultiLanguageKey))
                    {
                        MultiLanguageKey = content.text;
                    }
                    if (string.IsNullOrEmpty(SimplifiedChineseContent))
                    {
                        SimplifiedChineseContent = content.text;
                    }
               }
               else
               {
                    MultiLanguageManager.Instance.OnLanguageChanged += OnLanguageTypeChange;
                    RefreshContent();
               }
               
            }
        }

        void OnDestroy()
        {
            if ( !IsEditorNotPlaying())MultiLanguageManager.Instance.OnLanguageChanged -= OnLanguageTypeChange;
        }
        bool IsEditorNotPlaying()
        {
            return Application.isEditor && !Application.isPlaying;
        }
        void OnLanguageTypeChange(object sender, EventArgs e)
        {
            RefreshContent();
        }

        /// <summary>
        /// Literal backslash-n sequences in the translation or in the key are turned into real
        /// newlines, while the SimplifiedChineseContent fallback is used as it is. If the key is
        /// missing and both fallbacks are empty, the text is left unchanged.
        /// </summary>
        public void RefreshContent()
        {
            string multiContent = null;
            if (MultiLanguageManager.Instance.TryGetStringByID(MultiLanguageKey, out multiContent))
            {

                SetContent(multiContent.Replace("\\n","\n"));
            }
            else
            {
                Debug.LogWarning("This languageKey is not exist in dictionary:" + MultiLanguageKey, this);

                if (!string.IsNullOrEmpty(SimplifiedChineseContent))
                {
                    SetContent(SimplifiedChineseContent);
                }
                else
                {
                    // 没有中文对照，
                    // 可能是找不到这个key，或者excel模板里面的文字有改动	，牵一发而动全身
                    if (!string.IsNullOrEmpty(MultiLanguageKey))
                    {
                        SetContent(MultiLanguageKey.Replace("\\n", "\n"));
                    }
                }
            }
        }

        /// <summary>
        /// Empty text falls back to SimplifiedChineseContent. With IsAutoReduceFontSize, the font
        /// shrinks by at most two points per call, and each step happens only while the preferred
        /// width exceeds the rect width. The size is never restored, so repeated calls start from
        /// the reduced size. OnSetContentEvent fires after each call that gets past the null check.
        /// </summary>
        void SetContent(string text)
        {
            // content is null when Awake found no Text component, and Awake logs that case as an
            // error.
            if (content == null)return;

            if (!string.IsNullOrEmpty(text))
            {
                content.text = text; 
            }
            else
            {
                content.text = SimplifiedChineseContent;
            }

            if (IsAutoReduceFontSize)
            {
                if (content.preferredWidth > content.rectTransform.rect.width)
                {
                    content.fontSize--;

                    if (content.preferredWidth > content.rectTransform.rect.width)
                    {
                        content.fontSize--;
                    }
                }
            }
            
            if (OnSetContentEvent != null)OnSetContentEvent();
        }
       

    }
}
