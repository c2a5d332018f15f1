/*
 * Draws the fill behind a UI element. FillComponent sits on a child of an object that has a
 * RawImage. It receives fill data through UpdateFill, picks a branch by the data's runtime type
 * and keeps a single RawImage on its own object, whose material and texture show that fill. Solid
 * fills use a tinted material with no texture; gradient, pattern, texture and textured background
 * fills get textures generated by the GDI handlers through ImageAdapter.FillHandler.
 */
using UnityEngine;
using UnityEngine.UI;
using PriviZo.DataProvider.BaseData.Fill;
using _3DPPT_IMAGE.GDI.Fill;

namespace _3DPPT_IMAGE.Fill
{
    /// <summary>
    /// Forwards each request to the matching static GDI handler, passing the target size in pixels.
    /// </summary>
    internal class FillHandler
    {
        public Texture2D GetGradientFill(GradientFillData param, int width, int height)
        {
            return GDIGradientFillHandler.GetGradientTexture(param, width, height);
        }

        public Texture2D GetHatchFill(PatternFillData param, int width, int height)
        {
            return GDIHatchFillHandler.GetHatchTexture(param, width, height);
        }

        public Texture2D GetTextureFill(TextureFillData param, int width, int height)
        {
            return GDITextureFillHandler.GetTexture(param, width, height);
        }
    }

    internal class FillComponent : MonoBehaviour
    {
        private MaskableGraphic _graphic;
        /// <summary>
        /// The parent's render queue minus one, set in Awake; lower queues draw first, so the fill
        /// sits behind the parent image.
        /// </summary>
        private int _fillRenderQueue;

        private Material _bgraMat;
        /// <summary>
        /// Built on first use from the shader named UnlitAlphaFade_BGRA, which is used for
        /// GDI-generated textures. Unloading the bundle with false keeps the loaded shader usable.
        /// The render queue is copied only when the material is built, so it must first be read
        /// after Awake.
        /// </summary>
        private Material BgraMat
        {
            get
            {
                if (_bgraMat == null)
                {
                    var url = Singleton<ImageCompInitialize>.Instance.abPath;
                    var ab = AssetBundle.LoadFromFile(url);
                    var sha = ab.LoadAsset<Shader>("UnlitAlphaFade_BGRA");
                    ab.Unload(false);
                    _bgraMat = new Material(sha);
                    _bgraMat.renderQueue = _fillRenderQueue;
                }

                return _bgraMat;
            }

        }

        private Material _normalMat;
        private Material NormalMat
        {
            get
            {
                if (_normalMat == null)
                {
                    var url = Singleton<ImageCompInitialize>.Instance.abPath;
                    var ab = AssetBundle.LoadFromFile(url);
                    var sha = ab.LoadAsset<Shader>("UnlitAlphaFade");
                    ab.Unload(false);

                    _normalMat = new Material(sha);
                    _normalMat.renderQueue = _fillRenderQueue;
                }
                return _normalMat;
            }
        }

        /// <summary>
        /// The parent must carry a RawImage with a material; otherwise this fails and the fill
        /// queue is never set.
        /// </summary>
        private void Awake()
        {
            _fillRenderQueue = transform.parent.GetComponent<RawImage>().material.renderQueue - 1;
        }

        /// <summary>
        /// A null param removes the fill; a type that matches no branch leaves the current fill as
        /// it is.
        /// </summary>
        public void UpdateFill(FillData param)
        {
            if (param == null)
            {
                NoneFill();
            }

            else if (param is SolidFillData)
            {
                SolidFill(param as SolidFillData);
            }

            else if (param is GradientFillData)
            {
                GradientFill(param as GradientFillData);
            }

            else if (param is TextureFillData)
            {
                TextureFill(param as TextureFillData);
            }

            else if (param is PatternFillData)
            {
                HatchFill(param as PatternFillData);
            }

            else if (param is BackgroundFillData)
            {
                BackgroundFill(param as BackgroundFillData);
            }
        }

        #region fill type

        /// <summary>
        /// Clearing _graphic makes the next fill add a new component.
        /// </summary>
        private void NoneFill()
        {
            if (_graphic != null)
            {
                DestroyImmediate(_graphic);
                _graphic = null;
            }

        }

        private void SolidFill(SolidFillData param)
        {
            var image = GetOrAddComponent<RawImage>();
            image.material = NormalMat;
            image.texture = null;
            // The color goes onto NormalMat, which belongs to this component alone, so solid fills
            // in other FillComponents are unaffected.
            image.material.color = param.color;
        }

        private void GradientFill(GradientFillData param)
        {
            var image = GetOrAddComponent<RawImage>();
            image.material = BgraMat;
            var imgRect = image.rectTransform;
            // The texture size comes from the rect, truncated to whole pixels: a 120.7 by 80.3
            // rect gives a 120 by 80 texture. The y scale of -1 mirrors the texture vertically, as
            // in the pattern, texture and background texture branches.
            var width = imgRect.rect.width;
            var height = imgRect.rect.height;
            image.texture = ImageAdapter.FillHandler.GetGradientFill(param, (int)width, (int)height);
            imgRect.localScale = new Vector3(1, -1, 1);
        }

        private void TextureFill(TextureFillData param)
        {
            var image = GetOrAddComponent<RawImage>();
            image.material = BgraMat;
            var imgRect = image.rectTransform;
            var width = imgRect.rect.width;
            var height = imgRect.rect.height;
            var textureFill = ImageAdapter.FillHandler.GetTextureFill(param, (int)width, (int)height);
            image.texture = textureFill;
            imgRect.localScale = new Vector3(1, -1, 1);
        }

        private void HatchFill(PatternFillData param)
        {
            var image = GetOrAddComponent<RawImage>();
            image.material = BgraMat;
            var imgRect = image.rectTransform;
            var width = imgRect.rect.width;
            var height = imgRect.rect.height;
            image.texture = ImageAdapter.FillHandler.GetHatchFill(param, (int)width, (int)height);
            imgRect.localScale = new Vector3(1, -1, 1);
        }

        /// <summary>
        /// Unwraps the inner fill and handles it as UpdateFill does, except that a texture fill is
        /// drawn for param.backgroundArea with the current rect through GDIBackgroundFillHandler;
        /// an inner type that matches no branch leaves the fill unchanged.
        /// </summary>
        private void BackgroundFill(BackgroundFillData param)
        {
            var bgFillData = param.backgroundFillData;
            if (bgFillData == null)
            {
                NoneFill();
            }

            else if (bgFillData is SolidFillData)
            {
                SolidFill(bgFillData as SolidFillData);
            }

            else if (bgFillData is GradientFillData)
            {
                GradientFill(bgFillData as GradientFillData);
            }

            else if (bgFillData is TextureFillData)
            {
                var image = GetOrAddComponent<RawImage>();
                var imgRect = image.rectTransform;
                var tex = GDIBackgroundFillHandler.GetTexture(bgFillData as TextureFillData, param.backgroundArea, imgRect.rect);
                // _graphic is the RawImage just returned by GetOrAddComponent, so this sets
                // image's material.
                _graphic.material = BgraMat;
                image.texture = tex;
                imgRect.localScale = new Vector3(1, -1, 1);

            }

            else if (bgFillData is PatternFillData)
            {
                HatchFill(bgFillData as PatternFillData);
            }
        }

        #endregion

        //获取一个Graphic组件，若已有组件类型不同则销毁并换成所需的类型
        private T GetOrAddComponent<T>() where T : MaskableGraphic
        {
            //如果该GameObject不存在渲染组件，则添加T类型
            if (_graphic == null)
            {
                _graphic = transform.AddComponent<T>();
            }

            //若要添加的图片类型与传入的不同
            else if (!(_graphic is T))
            {
                // DestroyImmediate is used instead of Destroy so the old graphic is gone before
                // the new one is added in the same call, since Unity allows only one Graphic per
                // GameObject.
                DestroyImmediate(_graphic);
                _graphic = transform.AddComponent<T>();
            }

            return _graphic as T;
        }

    }
}
