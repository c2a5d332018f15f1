/*
 * Restyles the strokes of a rectangle-like SVG shape and rescales it to its RectTransform whenever
 * its properties change. Fresh first pushes the shape's properties and hands the SVG asset to the
 * fill and line-style properties. It then walks the loaded document's element tree and sets stroke
 * caps, dash patterns and closed flags. Square dashing gives round caps and dashes; otherwise caps
 * are flat. The tree is read by one of three layouts chosen by the root child count: nine, two, or
 * anything else. Last, it sets the asset's scale from the RectTransform size, mirrored by the
 * pending flip, clears the flip and asks the asset to rebuild.
 */
using UnityEngine;
using SVGImporter;
using SVGImporter.Utils;
using SVGImporter.Rendering;
using SVGImporter.Document;
using SVGImporter.Data;

namespace PriviZo.ShapeComponent
{
    /// <summary>
    /// Holds the SVG asset, its shape properties and a pending flip request, all consumed by Fresh.
    /// </summary>
    public class SimilarRectBaseShapeItem : IItemShape, IVertexEdit
    {
        /// <summary>
        /// Fresh casts this to SVGAssetNew and reads the game object of its SvgComponent, which
        /// must carry a RectTransform for the rescale step to run.
        /// </summary>
        public ISvg SvgAssets { get; set; }
        /// <summary>
        /// Supplies the dashed-line setting that picks the styling branch, and receives the SVG
        /// asset on its fill and line-style parts.
        /// </summary>
        public SVGImporter.Shape2DProperty Property { get; set; }
        /// <summary>
        /// Starts as no flip, so a Fresh call with no request gives positive scale on both axes.
        /// </summary>
        private eTransfromType _needFlip = eTransfromType.eTransNone;
        /// <summary>
        /// Acts as a one-shot request: Fresh reads it to choose the mirrored axis and then sets it
        /// back to eTransNone, so each flip applies to one refresh only.
        /// </summary>
        public eTransfromType NeedFlip
        {
            get { return _needFlip; }
            set
            {
                _needFlip = value;
            }
        }

        /// <summary>
        /// 属性需要更新
        /// </summary>
        public void Fresh()
        {
            // Fresh dereferences iSvg later without a check, so it needs SvgAssets to be an
            // SVGAssetNew.
            var iSvg = SvgAssets as SVGAssetNew;
            // Runs before the RectTransform check, so the property update and the asset hand-off
            // below happen even when Fresh returns early.
            Property.OnUpdateProperty();
            Property.FillProperty.SvgAsset = SvgAssets;
            Property.LineStyleProperty.SvgAsset = SvgAssets;

            // Only needed at the end, where its sizeDelta sets the asset's scale; it is fetched
            // first so that no styling is done when it is absent.
            RectTransform iSvgRender = SvgAssets.SvgComponent.gameObject.GetComponent<RectTransform>();
            if (iSvgRender == null)
            {
                // Returning here skips the styling, the rescale, the flip reset and the rebuild,
                // so a pending NeedFlip stays set for the next call.
                Debug.LogError("Isvg Render is null");
                return;
            }
            //处理虚线
            if (Property.LineStyleProperty.LineData.DashedType == DashedLineType.Square)
            {
                // Square dashing gives every stroke it reaches round caps and a dash array of one
                // stroke width on and two widths off. Nine root children are read as a nine-grid
                // layout: a framed group at index 0, with the other entries styled only when they
                // are paths.
                if (iSvg.Document.rootElement.elementList.Count == 9)
                {
                    #region 处理九宫格
                    // Root element 0 is taken as a group whose children are either stroke paths or
                    // nested background groups.
                    SVGElement item1 = iSvg.Document.rootElement.elementList[0] as SVGElement;
                    //线+外框背景
                    for (int i = 0; i < item1.elementList.Count; i++)
                    {
                        SVGPathElement pathElement = item1.elementList[i] as SVGPathElement;
                        //处理线
                        if (pathElement != null)
                        {
                            pathElement.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
                            // The first entry is the dash length and the second the gap, so a
                            // stroke width of 3 gives {3, 6}: dashes 3 long with gaps 6 long,
                            // scaled to that element's own width.
                            pathElement.paintable.dashArray = new float[2] { pathElement.paintable.strokeWidth, pathElement.paintable.strokeWidth * 2 };
                            // Marking the path open keeps the dash pattern from being joined back
                            // to the start point.
                            pathElement.IsClosedShape = false;
                        }
                        else
                        {
                            //外框背景
                            SVGElement item2 = item1.elementList[i] as SVGElement;
                            //处理外框背景
                            for (int j = 0; j < item2.elementList.Count; j++)
                            {
                                // Inside a nested group, a direct path child is styled at once;
                                // any other child is handled as a group whose first element may be
                                // a path.
                                SVGPathElement item3 = item2.elementList[j] as SVGPathElement;
                                //处理线
                                if (item3 != null)
                                {
                                    item3.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
                                    item3.paintable.dashArray = new float[2] { item3.paintable.strokeWidth, item3.paintable.strokeWidth * 2 };
                                    item3.IsClosedShape = false;
                                }
                                else
                                {
                                    // Any other child of item2 is read as a group, and its first
                                    // element is styled when it is a path.
                                    SVGElement item = item2.elementList[j] as SVGElement;
                                    SVGPathElement item4 = item?.elementList[0] as SVGPathElement;
                                    //处理线
                                    if (item4 != null)
                                    {
                                        item4.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
                                        item4.paintable.dashArray = new float[2] { item4.paintable.strokeWidth, item4.paintable.strokeWidth * 2 };
                                        item4.IsClosedShape = false;
                                    }
                                }
                            }
                        }
                    }

                    //处理选择框的线
                    for (int i = 1; i < iSvg.Document.rootElement.elementList.Count; i++)
                    {
                        // Starting at 1 skips the framed group already handled above; for a
                        // nine-grid root this visits entries 1 to 8, and any entry that is not a
                        // path is left as it is.
                        SVGPathElement pathElement = iSvg.Document.rootElement.elementList[i] as SVGPathElement;
                        if (pathElement != null)
                        {
                            pathElement.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
                            pathElement.paintable.dashArray = new float[2] { pathElement.paintable.strokeWidth, pathElement.paintable.strokeWidth * 2 };
                            pathElement.IsClosedShape = false;
                        }
                    }
                    #endregion
                }
                else if ((iSvg.Document.rootElement.elementList.Count == 2))
                {
                    #region Rect
                    // Two root children: each one is styled if it is a path, or else searched up
                    // to two levels down through first children.
                    for (int i = 0; i < iSvg.Document.rootElement.elementList.Count; i++)
                    {
                        SVGPathElement pathElement = iSvg.Document.rootElement.elementList[i] as SVGPathElement;
                        if (pathElement != null)
                        {
                            pathElement.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
                            pathElement.paintable.dashArray = new float[2] { pathElement.paintable.strokeWidth, pathElement.paintable.strokeWidth * 2 };
                            pathElement.IsClosedShape = false;
                        }
                        else
                        {
                            // A root entry that is not a path is read as a group, and its first
                            // child is checked for a path.
                            SVGElement item = iSvg.Document.rootElement.elementList[i] as SVGElement;
                            SVGPathElement item1 = item.elementList[0] as SVGPathElement;
                            if (item1 != null)
                            {
                                item1.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
                                item1.paintable.dashArray = new float[2] { item1.paintable.strokeWidth, item1.paintable.strokeWidth * 2 };
                                item1.IsClosedShape = false;
                            }
                            else
                            {
                                // When the first child is not a path, it is taken as a group in
                                // turn, and its own first child is checked for a rect and then for
                                // a path.
                                item = item.elementList[0] as SVGElement;
                                SVGRectElement rect = item.elementList[0] as SVGRectElement;
                                if (rect != null)
                                {
                                    // A rect gets the cap and dash only; its closed flag is left
                                    // as it is, unlike the path cases.
                                    rect.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
                                    rect.paintable.dashArray = new float[2] { rect.paintable.strokeWidth, rect.paintable.strokeWidth * 2 };
                                }
                                else
                                {
                                    //特殊原件：图层数为2
                                    SVGPathElement rect2 = item.elementList[0] as SVGPathElement;
                                    if (rect2 != null)
                                    {
                                        rect2.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
                                        rect2.paintable.dashArray = new float[2] { rect2.paintable.strokeWidth, rect2.paintable.strokeWidth * 2 };
                                        rect2.IsClosedShape = false;
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                }
                else
                {
                    // Any other count examines only root element 0; later root entries are not
                    // styled in this case.
                    SVGPathElement pathElement = iSvg.Document.rootElement.elementList[0] as SVGPathElement;
                    if (pathElement != null)
                    {
                        pathElement.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
                        pathElement.paintable.dashArray = new float[2] { pathElement.paintable.strokeWidth, pathElement.paintable.strokeWidth * 2 };
                        pathElement.IsClosedShape = false;
                    }
                    else
                    {
                        // A non-path root is tried as a group first, and a root that is not a
                        // group falls through to the polygon case below.
                        SVGElement item = iSvg.Document.rootElement.elementList[0] as SVGElement;
                        if (item != null)
                        {
                            // With more than one child, every child is visited; with exactly one,
                            // the code descends into that child instead.
                            if (item.elementList.Count > 1)//其底层是多个形状的矩形元素，外层svg只是其形状其中的一个
                            {
                                for (int i = 0; i < item.elementList.Count; i++)
                                {
                                    // Each child of item is visited in turn and read as a group
                                    // whose first element is styled.
                                    SVGElement child = item.elementList[i] as SVGElement;
                                    // The null-conditional makes a child that is not a group yield
                                    // null here, so it is skipped without touching its contents.
                                    SVGPathElement item1 = child?.elementList[0] as SVGPathElement;
                                    if (item1 != null)
                                    {
                                        item1.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
                                        item1.paintable.dashArray = new float[2] { item1.paintable.strokeWidth, item1.paintable.strokeWidth * 2 };
                                    }
                                    else
                                    {
                                        // Polygons get the cap and dash but keep their closed
                                        // flag, as do rects.
                                        SVGPolygonElement rect = child?.elementList[0] as SVGPolygonElement;
                                        if (rect != null)
                                        {
                                            rect.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
                                            rect.paintable.dashArray = new float[2] { rect.paintable.strokeWidth, rect.paintable.strokeWidth * 2 };
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The single child is taken as a group, and its first element is
                                // tried as a path, then a polygon, then a rect, and the first
                                // match is styled.
                                item = item.elementList[0] as SVGElement;
                                //path 高光圆角矩形对应的svg文件
                                SVGPathElement item1 = item.elementList[0] as SVGPathElement;
                                if (item1 != null)
                                {
                                    item1.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
                                    item1.paintable.dashArray = new float[2] { item1.paintable.strokeWidth, item1.paintable.strokeWidth * 2 };
                                }
                                else
                                {
                                    //polygon  椭圆对应的svg文件
                                    SVGPolygonElement item2 = item.elementList[0] as SVGPolygonElement;
                                    if (item2 != null)
                                    {
                                        item2.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
                                        item2.paintable.dashArray = new float[2] { item2.paintable.strokeWidth, item2.paintable.strokeWidth * 2 };
                                    }
                                    else  //rect 矩形
                                    {
                                        SVGRectElement item4 = item.elementList[0] as SVGRectElement;
                                        if (item4 != null)
                                        {
                                            item4.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
                                            item4.paintable.dashArray = new float[2] { item4.paintable.strokeWidth, item4.paintable.strokeWidth * 2 };
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            //圆柱体
                            SVGPolygonElement item1 = iSvg.Document.rootElement.elementList[0] as SVGPolygonElement;
                            // Reached only when root element 0 is neither a path nor a group; if
                            // it is not a polygon either, nothing is styled.
                            if (item1 != null)
                            {
                                item1.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
                                item1.paintable.dashArray = new float[2] { item1.paintable.strokeWidth, item1.paintable.strokeWidth * 2 };
                            }
                        }
                    }
                }
            }
            else
            {
                // Without square dashing the same three layouts are walked, but strokes only get
                // flat caps. This branch never assigns dashArray, so any dash array set by an
                // earlier dashed refresh is not cleared here.
                if (iSvg.Document.rootElement.elementList.Count == 9)
                {
                    #region 处理九宫格
                    SVGElement item1 = iSvg.Document.rootElement.elementList[0] as SVGElement;
                    //线+外框背景
                    for (int i = 0; i < item1.elementList.Count; i++)
                    {
                        SVGPathElement pathElement = item1.elementList[i] as SVGPathElement;
                        //处理线
                        if (pathElement != null)
                        {
                            // Paths in the nine-grid frame are marked open, as in the dashed
                            // branch.
                            pathElement.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
                            pathElement.IsClosedShape = false;
                        }
                        else
                        {
                            //外框背景
                            SVGElement item2 = item1.elementList[i] as SVGElement;
                            //处理外框背景
                            for (int j = 0; j < item2.elementList.Count; j++)
                            {
                                SVGPathElement item3 = item2.elementList[j] as SVGPathElement;
                                //处理线
                                if (item3 != null)
                                {
                                    item3.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
                                    item3.IsClosedShape = false;
                                }
                                else
                                {
                                    SVGElement item = item2.elementList[j] as SVGElement;
                                    SVGPathElement item4 = item?.elementList[0] as SVGPathElement;
                                    //处理线
                                    if (item4 != null)
                                    {
                                        item4.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
                                        item4.IsClosedShape = false;
                                    }
                                }
                            }
                        }
                    }

                    //处理选择框的线
                    for (int i = 1; i < iSvg.Document.rootElement.elementList.Count; i++)
                    {
                        // Same range as the dashed case: nine-grid entries 1 to 8, with paths
                        // only.
                        SVGPathElement pathElement = iSvg.Document.rootElement.elementList[i] as SVGPathElement;
                        if (pathElement != null)
                        {
                            pathElement.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
                            pathElement.IsClosedShape = false;
                        }
                    }
                    #endregion
                }
                else if (iSvg.Document.rootElement.elementList.Count == 2)
                {

                    #region Rect
                    // Unlike the dashed two-child walk, this one checks that a non-path root entry
                    // is a group before reading its children.
                    for (int i = 0; i < iSvg.Document.rootElement.elementList.Count; i++)
                    {
                        SVGPathElement pathElement = iSvg.Document.rootElement.elementList[i] as SVGPathElement;
                        if (pathElement != null)
                        {
                            pathElement.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
                            pathElement.IsClosedShape = false;
                        }
                        else
                        {
                            SVGElement item = iSvg.Document.rootElement.elementList[i] as SVGElement;
                            if (item != null)
                            {
                                SVGPathElement item1 = item.elementList[0] as SVGPathElement;
                                if (item1 != null)
                                {
                                    item1.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
                                    item1.IsClosedShape = false;
                                }
                                else
                                {
                                    // Descends into the first child as a group, then tries a rect
                                    // and then a path at its first position.
                                    item = item.elementList[0] as SVGElement;
                                    SVGRectElement rect = item.elementList[0] as SVGRectElement;
                                    if (rect != null)
                                    {
                                        rect.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
                                    }
                                    else
                                    {
                                        //特殊原件：图层数为2
                                        SVGPathElement rect2 = item.elementList[0] as SVGPathElement;
                                        if (rect2 != null)
                                        {
                                            rect2.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
                                            rect2.IsClosedShape = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                }
                else
                {
                    // The single-layout fallback again looks only at root element 0.
                    SVGPathElement pathElement = iSvg.Document.rootElement.elementList[0] as SVGPathElement;
                    if (pathElement != null)
                    {
                        pathElement.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
                        // Here a lone root path is marked closed, whereas the dashed branch marks
                        // the same path open.
                        pathElement.IsClosedShape = true;
                    }
                    else
                    {
                        SVGElement item = iSvg.Document.rootElement.elementList[0] as SVGElement;
                        if (item != null)
                        {
                            // Flat caps are applied to the first element of each child group,
                            // trying path, polygon and rect in turn.
                            if (item.elementList.Count > 1)//其底层是多个形状的矩形元素，外层svg只是其形状其中的一个
                            {
                                for (int j = 0; j < item.elementList.Count; j++)
                                {
                                    // Each child of the group that is a group itself has its first
                                    // element given flat caps.
                                    if (item.elementList[j] is SVGElement)
                                    {
                                        SVGElement child = item.elementList[j] as SVGElement;
                                        SVGPathElement item1 = child.elementList[0] as SVGPathElement;
                                        if (item1 != null)
                                        {
                                            item1.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
                                        }
                                        else
                                        {
                                            SVGPolygonElement rect = child.elementList[0] as SVGPolygonElement;
                                            if (rect != null)
                                            {
                                                rect.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
                                            }
                                            else
                                            {
                                                SVGRectElement rect2 = child.elementList[0] as SVGRectElement;
                                                if (rect2 != null)
                                                {
                                                    rect2.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With one child, its first element is tried as a path and then as
                                // a polygon; no rect case is tried here, unlike the dashed branch.
                                item = item.elementList[0] as SVGElement;
                                //path 高光圆角矩形对应的svg文件
                                SVGPathElement item1 = item.elementList[0] as SVGPathElement;
                                if (item1 != null)
                                {
                                    item1.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
                                }
                                else
                                {
                                    //polygon  椭圆对应的svg文件
                                    SVGPolygonElement item2 = item.elementList[0] as SVGPolygonElement;
                                    if (item2 != null)
                                    {
                                        item2.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
                                    }
                                }
                            }
                        }
                        else
                        {
                            //圆柱体
                            SVGPolygonElement item1 = iSvg.Document.rootElement.elementList[0] as SVGPolygonElement;
                            // A root polygon gets flat caps only.
                            if (item1 != null)
                            {
                                item1.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
                            }
                        }
                    }
                }
            }
            // The scale is the RectTransform size divided by 100 on each axis, with the sign of
            // the flipped axis negated to mirror the drawing.
            switch (NeedFlip)
            {
                case eTransfromType.eTransAxisX:
                    {
                        // For a sizeDelta of (200, 150), an X flip gives (-2, 1.5), a Y flip (2,
                        // -1.5), both give (-2, -1.5), and no flip gives (2, 1.5).
                        iSvg.Defaultscare = new Vector2(-iSvgRender.sizeDelta.x / 100f, iSvgRender.sizeDelta.y / 100f);
                    }
                    break;
                case eTransfromType.eTransAxisY:
                    {
                        iSvg.Defaultscare = new Vector2(iSvgRender.sizeDelta.x / 100f, -iSvgRender.sizeDelta.y / 100f);
                    }
                    break;
                case eTransfromType.eTransAxisXY:
                    {
                        iSvg.Defaultscare = new Vector2(-iSvgRender.sizeDelta.x / 100f, -iSvgRender.sizeDelta.y / 100f);
                    }
                    break;
                default:
                    {
                        iSvg.Defaultscare = new Vector2(iSvgRender.sizeDelta.x / 100f, iSvgRender.sizeDelta.y / 100f);
                    }
                    break;
            }
            // Clearing the request here means the next Fresh draws unmirrored unless NeedFlip is
            // set again before it.
            NeedFlip = eTransfromType.eTransNone;
            // The rebuild runs after styling and rescaling so it picks up both; the argument is
            // false when the manager reports fill-texture support and true when it does not.
            if (Shape2DManager.Instance.SupportFillTexture)
            {
                iSvg.OnUpdate(false);
            }
            else
            {
                iSvg.OnUpdate(true);
            }
        }
    }
}
