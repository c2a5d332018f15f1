/*
 * A Unity component for one color entry: Init caches the Toggle on the same object and a RawImage
 * among its children, and SetData then shows a ChartColor on that RawImage as a solid tint or as a
 * texture loaded from an asset bundle.
 */
using UnityEngine;
using UnityEngine.UI;
using PriviZo.ThreeDChart;
using System.IO;
using ND3DPPTCommon;
using SylaTec;

namespace EltaTix
{
    public class ColorItem : MonoBehaviour
    {
        public enum ColorType
        {
            SolidColor,
            GradientColor,
            Material
        }

        private Toggle _tglSelect;
        public Toggle TglSelect
        {
            set { _tglSelect = value; }
            get { return _tglSelect; }
        }

        private RawImage _rawImage;
        public RawImage RawImage
        {
            set { _rawImage = value; }
            get { return _rawImage; }
        }

        private ChartColor _chartColor;
        public ChartColor ChartColor
        {
            set { _chartColor = value; }
            get { return _chartColor; }
        }

        /// <summary>
        /// Must run before SetData, which writes to the cached RawImage.
        /// </summary>
        public void Init()
        {
            _tglSelect = GetComponent<Toggle>();
            _rawImage = GetComponentInChildren<RawImage>();
        }

        private void OnTglValueChanged(bool value)
        {
        }

        /// <summary>
        /// data类型
        /// </summary>
        public void SetData(ChartColor data)
        {
            _chartColor = data;
            // colorType is read as a ChartMaterialType, and the meaning of colorData depends on
            // which case matches; any other value leaves the image unchanged, though the data is
            // still stored.
            switch ((ChartMaterialType)data.colorType)
            {
                case ChartMaterialType.Color:
                    // Here colorData is a hex color string, applied as the RawImage tint.
                    Color color = MathfHelper.ParseHexstringToColor(data.colorData);
                    _rawImage.color = color;
                    break;
                case ChartMaterialType.Gradient:
                    // Here colorData is comma-separated, and only its first field is used, as the
                    // asset name of the texture.
                    var pixes = _chartColor.colorData.Split(',');
                    // A manifest path under the streaming assets folder is passed only when
                    // ScreenResolutionHelper.ManifestPath is set; otherwise an empty string goes
                    // in its place.
                    var tex2d = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Texture2D>(ChartEditControl.Instance.ABPath, pixes[0], false,
                        string.IsNullOrEmpty(ScreenResolutionHelper.ManifestPath) ? string.Empty : Path.Combine(Application.streamingAssetsPath, ScreenResolutionHelper.ManifestPath));
                    _rawImage.texture = tex2d;
                    break;
                case ChartMaterialType.Texture:
                    // For a plain texture the whole of colorData is the asset name, and no
                    // manifest path is passed.
                    var tex2dT = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Texture2D>(ChartEditControl.Instance.ABPath, data.colorData);
                    _rawImage.texture = tex2dT;
                    break;
                default:
                    break;
            }
        }
    }
}
