/*
 * Tests the shape plug-in. Start builds a scene with a tagged camera and a canvas, then runs the
 * plug-in module's Initialize, which fills in ShapeComponent's ShapeModule singleton. The second
 * test saves a rectangle shape to JSON, resolves the factory keyed "ItemShape2D" from the DI
 * container, and rebuilds the shape under a page on the canvas. It checks the rebuilt shape's
 * name, parent, size, position, type and renderers. Every object is destroyed in finally.
 */
using System;
using Autofac;
using CalsaVoCommon;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.ShapeComponent;
using PriviZo.ShapeComponentPlugin;
using SVGImporter;
using UnityEngine;
using Xunit;

namespace Tests.ShapeComponentPlugin
{
    public class ShapeFactoryTests
    {
        /// <summary>
        /// A 200x100 red rectangle with a black stroke, matching the saved Width and Height.
        /// </summary>
        const string Rect = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"200\" height=\"100\"><rect x=\"0\" y=\"0\" width=\"200\" height=\"100\" fill=\"#ff0000\" stroke=\"#000000\"/></svg>";

        // The scene's camera and canvas, and the plug-in's module started as the module loader starts it.
        static GameObject Start()
        {
            var scene = new GameObject("Scene");
            // The MainCamera tag is what Camera.main looks for.
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.transform.SetParent(scene.transform);
            new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform.SetParent(scene.transform);
            // Initialize has to run after the canvas exists, because it picks up this canvas.
            new global::PriviZo.ShapeComponentPlugin.ShapeModule().Initialize(null);
            return scene;
        }

        [Fact]
        public void ModuleStartGivesTheShapesTheCanvasAndTheirBundle()
        {
            GameObject scene = Start();
            try
            {
                Transform canvas = scene.transform.Find("Canvas");
                Assert.Same(canvas, global::PriviZo.ShapeComponent.ShapeModule.Instance.MainCanvas);
                // Backslashes are turned into slashes so the check holds for Windows paths too.
                Assert.EndsWith("StreamingAssets/ThirdPlugins/Shape/3dppt_shape.ab", global::PriviZo.ShapeComponent.ShapeModule.Instance.ShapeModuleABAssetsPath.Replace('\\', '/'));
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(scene);
            }
        }

        [Fact]
        public void SavedShapeIsRebuiltByTheFactoryOfItsTag()
        {
            var saved = new ItemDataShape2D { Id = "s1", CurrentShape = ShapeBasicType.rectangle, SvgDoc = Rect, Width = 200, Height = 100, Position = new Vector3(5, 6, 0) };
            // The factory receives the same JSON string that would be stored.
            string json = DataConvertUtility.ConvertInstanceToJsonString(saved);
            // The container as the start builds it, and the factory as the scene loader (052) finds it.
            DependencyInjection.Build(new[] { typeof(ShapeFactory).Assembly });
            IElementFactory factory = DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemShape2D");
            GameObject scene = Start();
            var page = new GameObject("Page");
            page.transform.SetParent(scene.transform.Find("Canvas"), false);
            BaseInstance made = null;
            try
            {
                factory.Create(json, page, instance => made = instance);

                ItemShape2D shape = Assert.IsType<ItemShape2D>(made);
                Assert.Equal("Shape=s1", shape.Root.name);
                Assert.Same(page.transform, shape.Root.transform.parent);
                // The RectTransform's size comes from the saved Width and Height.
                Assert.Equal(new Vector2(200, 100), shape.Root.GetComponent<RectTransform>().sizeDelta);
                Assert.Equal(new Vector3(5, 6, 0), shape.Root.transform.localPosition);
                Assert.IsType<SimilarRectBaseShapeItem>(shape.CurrentType);
                // The saved outline handed to the fill and both strokes.
                foreach (ISVGRenderer part in shape.Root.GetComponentsInChildren<ISVGRenderer>())
                {
                    Assert.Equal(new Vector3(200, 100, 0), part.ContentShapeBounds.size);
                }
                // Exactly three renderers, so nothing beyond the fill and the two strokes is
                // built.
                Assert.Equal(3, shape.Root.GetComponentsInChildren<ISVGRenderer>().Length);
                // Empty JSON throws ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => factory.Create("", page, null));
            }
            finally
            {
                // made stays null if Create failed, hence the null-conditional call.
                made?.Destroy();
                UnityEngine.Object.DestroyImmediate(scene);
            }
        }
    }
}
