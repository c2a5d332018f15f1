/*
 * Applies a shape's fill settings to its SVG asset. The object holds an ISvg and a FillData, and
 * OnUpdate reads FillData.FillType to choose what to write. For None the fill of every SVG element
 * is made fully transparent. For SolidColor each element gets FillData's color and opacity.
 */
using NSVGImporter.Data;
using SVGImporter;
using SVGImporter.Rendering;
using SVGImporter.Utils;
using System.Collections.Generic;

namespace PriviZo.ShapeComponent {
    /// <summary>
    /// SVGAssetNew 格式的属性设置，可以改变SVGAssetNew每个element的值
    /// </summary>
    public class FillProperty : IFillProperty {

        public ISvg SvgAsset { get; set; }
        public FillData FillData { get; set; }

        /// <summary>
        /// Used in place of FillData.Opacity while Shape2DManager.Instance.IsDrag is true, so a
        /// dragged shape is filled at 0.4 opacity.
        /// </summary>
        float dragOpacity = 0.4f;
        public FillProperty(ISvg svgAsset) {
            SvgAsset = svgAsset;
            FillData = new FillData();
        }

        /// <summary>
        /// Keeps the given FillData reference as is; Clone passes FillData.Clone() here.
        /// </summary>
        public FillProperty(ISvg svgAsset, FillData data) {
            SvgAsset = svgAsset;
            FillData = data;
        }

        /// <summary>
        /// 属性发生改变时，调用这个方法
        /// </summary>
        public void OnUpdate() {
            switch (FillData.FillType) {
                case FillType.None:
                    SetPureColor(true);
                    break;
                case FillType.SolidColor:
                    SetPureColor(false);
                    break;
                case FillType.GradientColor:
                    break;
                case FillType.Picture:
                    break;
                case FillType.Texture:
                    break;
                default:
                    break;
            }
        }
        public IFillProperty Clone() {
            return new FillProperty(SvgAsset, FillData.Clone());
        }
        #region Prop
        /// <summary>
        /// Gathers elements only when the asset is an SVGAssetNew whose document, root element and
        /// element list all exist; otherwise the list stays empty and nothing is changed. The color
        /// is written in both modes, so for isnonecolor true only the opacity (0) hides the fill.
        /// For false while dragging, opacity is 0.4.
        /// </summary>
        private void SetPureColor(bool isnonecolor) {
            SVGAssetNew svgAsset = SvgAsset as SVGAssetNew;
            List<ISVGElement> list = new List<ISVGElement>();
            if (svgAsset != null && svgAsset.Document != null && svgAsset.Document.rootElement != null && svgAsset.Document.rootElement.elementList != null) {
                svgAsset.RecursionFindElement(ref list, svgAsset.Document.rootElement.elementList);
            }
            float opacity = Shape2DManager.Instance.IsDrag ? dragOpacity : FillData.Opacity;
            foreach (ISVGElement element in list) {
                element.paintable.fillOpacity = isnonecolor ? 0f : opacity;
                element.paintable.fillColor = FillData.SvgColor;
            }
        }

        #endregion
    }
}
