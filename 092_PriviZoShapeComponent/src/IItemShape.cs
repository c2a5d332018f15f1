/*
 * A vertex-editable shape item that holds its SVG asset, its property bundle and a refresh call.
 */
using SVGImporter.Utils;
namespace PriviZo.ShapeComponent {
    /// <summary>
    /// 子组件形状接口
    /// </summary>
    public interface IItemShape : IVertexEdit {
        ISvg SvgAssets { get; set; }
        SVGImporter.Shape2DProperty Property { get; set; }
        void Fresh();
    }
}
