/*
 * Shows one form style entry: it displays the preview icon of a FormStyle and turns pointer enter,
 * exit and click into onPreview, onCancelPreview and onClick events that carry that style.
 * _isPreview is static, so all entries share it, and HighLight skips its sprite swap while any
 * entry is previewing. After a click, _isSetFormStyleType stops the following exit from raising
 * onCancelPreview. Icons are read from disk on Windows and loaded through a WWW coroutine on other
 * platforms.
 */
using SylaTec;
using PriviZo.Form;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    public class FormStyleItem : MonoBehaviour
    {
        public class FormStyleEvent : UnityEvent<FormStyle>
        {
        }

        private FormStyleEvent _onClick = new FormStyleEvent();
        public FormStyleEvent onClick { get { return _onClick; } set { _onClick = value; } }

        private FormStyleEvent _onPreview = new FormStyleEvent();
        public FormStyleEvent onPreview { get { return _onPreview; } set { _onPreview = value; } }

        private FormStyleEvent _onCancelPreview = new FormStyleEvent();
        public FormStyleEvent onCancelPreview { get { return _onCancelPreview; } set { _onCancelPreview = value; } }

        /// <summary>
        /// Returns an empty string when no style has been set. Such an entry matches only an empty
        /// id in HighLight.
        /// </summary>
        public string formStyleId { get { return _formStyle == null ? string.Empty : _formStyle.Id; } }

        private Image _selectImg;
        private RawImage _icon;
        private Button _iconButton;
        private FormStyle _formStyle;

        private bool _isInit = false;
        /// <summary>
        /// This flag is static, so an enter on one entry also affects the HighLight behaviour of
        /// every other entry.
        /// </summary>
        private static bool _isPreview = false;
        /// <summary>
        /// Saves the button's original highlighted sprite while HighLight has replaced it with the
        /// pressed sprite, so that the original can be restored later.
        /// </summary>
        private Sprite _temHighlightedSprite = null;

        private bool _isSetFormStyleType = false;//是否是点击以设置FormStyleType，只有在点击以设置FormStyleType后才不会再发生OnIExitItem
        /// <summary>
        /// Stores the PreviewPath of the last icon loaded, which skips reloading an unchanged path.
        /// It is updated only after a successful Windows load.
        /// </summary>
        private string _prefIconPath = string.Empty;

        #region 初始化
        void InitComponent()
        {
            // The guard lets both Awake and SetItem call this while registering the listeners only
            // once.
            if (!_isInit)
            {
                this._selectImg = transform.FindDeepChildComponent<Image>("Highlight");
                this._icon = transform.FindDeepChildComponent<RawImage>("Icon");

                PointerEnterEventListener.Get(this.gameObject).AddListener(OnEnterItem);
                PointerExitEventListener.Get(this.gameObject).AddListener(OnExitItem);

                this._iconButton = gameObject.GetComponent<Button>();
                this._iconButton.onClick.AddListener(OnClickItem);
                _isInit = true;
            }
        }
        void Awake()
        {
            this.InitComponent();
        }
        #endregion

        #region 设置对象属性
        /// <summary>
        /// 设置ItemInfo
        /// </summary>
        public void SetItem(FormStyle info)
        {
            InitComponent();
            this._formStyle = info;

            //图片路径消息菜存在改变
            if (_prefIconPath != info.PreviewPath)
            {
                string path = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/Form/FormStyle/" + info.PreviewPath);
                if (PlatformUtility.IsWindows)
                {   //Win版本使用绝对路径
                    if (File.Exists(path))
                    {
                        // The 2x2 size is only a starting size. LoadImage resizes the texture to
                        // the image, and Apply uploads the compressed result.
                        Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                        tex.LoadImage(File.ReadAllBytes(path));
                        tex.Compress(true); tex.Apply();
                        this._icon.texture = tex;
                        _prefIconPath = info.PreviewPath;
                    }
                    else
                    {
                        this._icon.texture = null;
                    }
                }
                else
                {   //非Win版本使用相对路径
                    this.StartCoroutine(LoadIcon(path));
                }
            }
        }
        IEnumerator LoadIcon(string path)
        {
            var www = new WWW(path);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                Texture2D tex = new Texture2D(8, 8, TextureFormat.ARGB32, false);
                tex.LoadImage(www.bytes);
                tex.Compress(true); tex.Apply();
                this._icon.texture = tex;
            }
            else
            {
                this._icon.texture = null;
                LogHelper.Log("Load Form Style Icon Error: " + www.error + "  " + path, LogHelper.LogType.Error);
            }
        }

        #endregion

        #region 高亮设置
        /// <summary>
        /// 设置为高亮状态
        /// </summary>
        public void HighLight(string highlighStyleId)
        {
            // For the matching entry the select image shows the pressed sprite. Outside preview,
            // the hover sprite is also set to pressed so hovering keeps the selected look. Other
            // entries show the disabled sprite and get back any saved hover sprite.
            if (highlighStyleId == this.formStyleId)
            {
                _selectImg.sprite = _iconButton.spriteState.pressedSprite;
                if (!_isPreview && _iconButton.spriteState.highlightedSprite != _iconButton.spriteState.pressedSprite)
                {
                    _temHighlightedSprite = _iconButton.spriteState.highlightedSprite;
                    var tem = _iconButton.spriteState;
                    tem.highlightedSprite = _iconButton.spriteState.pressedSprite;
                    _iconButton.spriteState = tem;
                }
            }
            else
            {
                _selectImg.sprite = _iconButton.spriteState.disabledSprite;
                if (!_isPreview && _temHighlightedSprite != null)
                {
                    var tem = _iconButton.spriteState;
                    tem.highlightedSprite = _temHighlightedSprite;
                    _iconButton.spriteState = tem;
                }
            }
        }
        /// <summary>
        /// 设置按钮是否可点击
        /// </summary>
        /// <param name="interactable">可点击</param>
        public void Interactable(bool interactable)
        {
            if (_iconButton != null)
            {
                _iconButton.interactable = interactable;
            }
        }
        #endregion


        #region Item事件
        private void OnClickItem()
        {
            if (_onClick != null)
            {
                // A click ends the preview state and marks the style as set. The exit that follows
                // then does not cancel it.
                _isPreview = false;
                _isSetFormStyleType = true;
                _onClick.Invoke(_formStyle);
            }
        }
        private void OnEnterItem(PointerEventData data)
        {
            // Entering clears the flag set by a click, so the next exit raises onCancelPreview
            // again.
            _isSetFormStyleType = false;
            if (_onPreview != null)
            {
                _isPreview = true;
                _onPreview.Invoke(_formStyle);
            }
        }
        private void OnExitItem(PointerEventData data)
        {
            if (!_isSetFormStyleType && _onCancelPreview != null)
            {
                _isPreview = false;
                _onCancelPreview.Invoke(_formStyle);
            }
        }
        #endregion
    }
}
