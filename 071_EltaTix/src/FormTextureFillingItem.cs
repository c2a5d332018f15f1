/*
 * Shows one texture fill option as an icon and marks it when it matches the current selection.
 * SetData resolves the texture file under ThirdPlugins/Form in streaming assets. On Windows it
 * reads the file synchronously; on other platforms it loads it through a WWW coroutine. Highlight
 * swaps button sprites so the selected item keeps its pressed look, saving the original hover
 * sprite to restore when the selection moves away.
 */
using System;
using System.Collections;
using System.IO;
using PriviZo.Form;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class FormTextureFillingItem : FormFillingItemBase<FillingTexture>
    {
        private RawImage _imgIcon;
        private Image    _highlightImg;

        /// <summary>
        /// 临时选中sprite ---保存 (因为模式弹窗时不需要鼠标高亮)
        /// </summary>
        private Sprite                _temHighlightedSprite = null;
        /// <summary>
        /// Expects a RawImage on this object and a child named Highlight with an Image.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _imgIcon       = GetComponent<RawImage>();
            _highlightImg  = transform.Find("Highlight").GetComponent<Image>();
        }

        public override void SetData(FillingTexture data)
        {
            base.SetData(data);

            try
            {
                var path =
                    Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/Form/" + data.path);

                if (PlatformUtility.IsWindows)
                {
                    if (File.Exists(path))
                    {
                        // LoadImage replaces the 2x2 size with the decoded image's size;
                        // Compress(true) uses high quality compression.
                        var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                        tex.LoadImage(File.ReadAllBytes(path));
                        tex.Compress(true);
                        tex.Apply();
                        _imgIcon.texture = tex;
                    }
                    else
                    {
                        // A missing file only logs a warning and leaves the previous icon in
                        // place.
                        LogHelper.Log("Can't get form filling texture." + path, LogHelper.LogType.Warning);
                    }
                }
                else
                {
                    StartCoroutine(LoadIcon(path));
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
                _imgIcon.texture = null;
            }
        }

        private IEnumerator LoadIcon(string path)
        {
            var www = new WWW(path);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                var tex = new Texture2D(8, 8, TextureFormat.ARGB32, false);
                tex.LoadImage(www.bytes);
                tex.Compress(true);
                tex.Apply();
                _imgIcon.texture = tex;
            }
            else
            {
                _imgIcon.texture = null;
                LogHelper.Log("Load Form Style Filling Icon Error: " + www.error + "  " + path,
                              LogHelper.LogType.Warning);
            }
        }

        /// <summary>
        /// Items are matched by path only. When an item matches and is not in preview, the button's
        /// highlighted sprite is replaced by the pressed one so that hovering keeps the selected
        /// look, and the original is saved first. The inequality check stops the pressed sprite
        /// itself from being saved as the original.
        /// </summary>
        public override void Highlight(FillingTexture data)
        {
            base.Highlight(data);
            if (itemData.path == data.path)
            {
                _highlightImg.sprite = _btnItem.spriteState.pressedSprite;

                if (!isPreview && _btnItem.spriteState.highlightedSprite != _btnItem.spriteState.pressedSprite)
                {
                    _temHighlightedSprite = _btnItem.spriteState.highlightedSprite;
                    // SpriteState is a struct, so it is copied, edited and assigned back.
                    SpriteState st        = _btnItem.spriteState;
                    st.highlightedSprite     = _btnItem.spriteState.pressedSprite;
                    _btnItem.spriteState     = st;
                }
            }
            else
            {
                _highlightImg.sprite = _btnItem.spriteState.disabledSprite;
                // The saved sprite is not cleared after restoring, so it remains the restore value
                // for later deselections.
                if (!isPreview && _temHighlightedSprite != null)
                {
                    SpriteState st       = _btnItem.spriteState;
                    st.highlightedSprite = _temHighlightedSprite;
                    _btnItem.spriteState = st;
                }
            }
        }
        
        /// <summary>
        /// 是否相等：相等返回true
        /// </summary>
        /// <param name="compare1">第一个渐变色数据</param>
        /// <param name="compare2">第二个渐变色数据</param>
        bool EqualGradientColor(PriviZo.Form.GradientColor compare1, PriviZo.Form.GradientColor compare2)
        {
            // The result starts as false, so two gradients with no stops compare unequal.
            // Otherwise stops are compared in pairs by index, so order matters, and the first
            // mismatch ends the loop with false.
            bool result = false;
            if (compare1.angle == compare2.angle && compare1.aperture.Count == compare2.aperture.Count)
            {
                for (int i = 0; i < compare2.aperture.Count; i++)
                {
                    if (EqualColor(compare1.aperture[i].color, compare2.aperture[i].color) &&
                        compare1.aperture[i].position == compare2.aperture[i].position)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 是否相等：相等返回true
        /// </summary>
        bool EqualColor(Color32 color1, Color32 color2)
        {
            // Compares the four byte channels exactly, with no tolerance.
            return color1.r == color2.r && color1.g == color2.g && color1.b == color2.b && color1.a == color2.a;
        }
    }
}
