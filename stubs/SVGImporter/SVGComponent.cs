// Stands in for the customised SVG Importer's SVGImporter.SVGComponent: holds a shape's renderers (made as child
// objects) and hands them the shape's vector graphic.
using System.Collections.Generic;
using UnityEngine;

namespace SVGImporter
{
    public class SVGComponent : MonoBehaviour
    {
        public List<ISVGRenderer> listRenderer = new List<ISVGRenderer>();
        private SVGAsset vectorGraphics;

        public Shape2DProperty Shape2DProperty { get; set; }

        public SVGAsset VectorGraphics
        {
            get { return vectorGraphics; }
            set
            {
                vectorGraphics = value;
                foreach (var renderer in listRenderer)
                {
                    renderer.vectorGraphics = value;
                }
            }
        }

        public T Add<T>() where T : Component, ISVGRenderer
        {
            var child = new GameObject(typeof(T).Name, typeof(RectTransform));
            child.transform.SetParent(transform, false);
            var renderer = child.AddComponent<T>();
            renderer.vectorGraphics = vectorGraphics;
            listRenderer.Add(renderer);
            return renderer;
        }
    }
}
