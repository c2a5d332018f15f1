/*
 * Callbacks for inserting a shape either by a drag (begin, drag, end) or by single clicks for free
 * drawing.
 */
using UnityEngine;

namespace PriviZo.ShapeComponent
{
    public interface IShapeInsertDrag
    {
        void OnBeginDrag(Vector3 startpoint);
        void OnEndDrag();
        void OnDrag(Vector3 endPoint);
        /// <summary>
        /// 主要是基于点的接口，鼠标点击时添加形状，主要用于自由绘制类型的图像
        /// </summary>
        /// <param name="insertpoint"></param>
        void OnMouseClick(Vector3 insertpoint);
    }
}
