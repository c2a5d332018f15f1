// Stands in for the customised SVG Importer's SVGImporter.SVGAssetNew: SVG text loaded at run time into an element
// tree that the code repaints, the asset renderers show, and the SVG split into vector runs and embedded bitmaps.
using System;
using System.Collections.Generic;
using SVGImporter.Document;
using SVGImporter.Rendering;
using SVGImporter.Utils;
using UnityEngine;

namespace SVGImporter
{
    public class SVGAssetNew : ISvg
    {
        private bool isLine;
        private SVGAsset svgAsset;

        public SVGDocument Document { get; private set; }
        public SVGComponent SvgComponent { get; set; }
        public string SvgFile { get; set; }
        public Vector2 Defaultscare { get; set; } = Vector2.one;

        public SVGAsset SvgAsset
        {
            get
            {
                if (svgAsset == null && Document != null)
                {
                    svgAsset = new SVGAsset(Document);
                }
                return svgAsset;
            }
        }

        public void RuntimeLoad(string svgContent, bool isLine = false, Action onLoaded = null)
        {
            this.isLine = isLine;
            SvgFile = svgContent;
            Document = SVGDocumentReader.Read(svgContent);
            svgAsset = null;
            onLoaded?.Invoke();
        }

        // Hands the changed graphic to the shape's renderers again (the real asset rebuilds its mesh here).
        public void OnUpdate(bool singleMaterial)
        {
            if (SvgComponent != null)
            {
                SvgComponent.VectorGraphics = SvgAsset;
            }
        }

        // Adds every shape under the given elements, looking through groups.
        public void RecursionFindElement(ref List<ISVGElement> found, List<ISVGElement> elements)
        {
            foreach (var element in elements)
            {
                if (element is SVGElement group)
                {
                    RecursionFindElement(ref found, group.elementList);
                }
                else if (element is SVGShapeElement)
                {
                    found.Add(element);
                }
            }
        }

        // Splits the SVG's top-level elements into runs of vector shapes and single embedded bitmaps, in order.
        public List<SVGAssetContainer> CreateAsset(string svgContent, bool isChart = false)
        {
            var root = SVGDocumentReader.Read(svgContent).rootElement;
            var containers = new List<SVGAssetContainer>();
            SVGElement run = null;
            foreach (var element in root.elementList)
            {
                if (element is SVGBitmapElement bitmap)
                {
                    run = null;
                    var matrix = root.transform.Multiply(bitmap.transform);
                    containers.Add(new SVGAssetContainer
                    {
                        isSVG = false,
                        bitmapData = new BitmapData { base64String = bitmap.href, matrix = matrix, drawOffset = -bitmap.position }
                    });
                    continue;
                }
                if (run == null)
                {
                    run = new SVGElement { transform = root.transform };
                    containers.Add(new SVGAssetContainer
                    {
                        isSVG = true,
                        svgAssetList = new List<SVGAsset> { new SVGAsset(new SVGDocument(run)) }
                    });
                }
                run.elementList.Add(element);
            }
            return containers;
        }
    }
}
