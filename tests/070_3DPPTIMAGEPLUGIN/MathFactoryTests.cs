/*
 * Builds a math element whose picture is inline SVG and checks its layout. The factory resolved
 * under "ItemMathComp" places the element under the page at the saved position and sizes its
 * collider to the saved 720 x 540. It then fits the drawn SVG into that box by a uniform scale.
 */
using _3DPPT_IMAGE;
using _3DPPT_IMAGE_PLUGIN;
using Autofac;
using CalsaVoCommon;
using PriviZo.DataProvider.DataConvert;
using UnityEngine;
using Xunit;

namespace Tests.ImagePlugin
{
    public class MathFactoryTests
    {
        [Fact]
        public void FormulaImportedAsSvgIsDrawnScaledIntoItsSavedBox()
        {
            // A formula from an imported slide: its picture is the SVG content, not a file.
            var data = new ItemDataMath
            {
                IsRealItem = false, Width = 720, Height = 540, LocalPosition = new Vector3(4, 5, 6),
                svgContent = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"20\" height=\"10\"><rect width=\"20\" height=\"10\" fill=\"#000\"/></svg>",
            };
            // The container is rebuilt from the plug-in assembly so the ItemMathComp factory can
            // be resolved.
            DependencyInjection.Build(new[] { typeof(MathFactory).Assembly });
            var page = new GameObject("Page");
            try
            {
                ItemMathComp math = null;
                // The factory delivers the element through its callback before Create returns,
                // since math is used right after.
                DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemMathComp").Create(DataConvertUtility.ConvertInstanceToJsonString(data), page, made => math = (ItemMathComp)made);

                Assert.Same(page.transform, math.Root.transform.parent);
                Assert.Equal(new Vector3(4, 5, 6), math.Root.transform.localPosition);
                // The collider has the saved width and height and zero depth.
                Assert.Equal(new Vector3(720, 540, 0), math.Root.GetComponent<BoxCollider>().size);
                var image = math.Root.GetComponentInChildren<SVGImporter.SVGImage>();
                // 20 x 10 drawn ten times larger (200 x 100), then scaled by min(720/200, 540/100).
                Assert.Equal(new Vector2(200, 100), image.rectTransform.sizeDelta);
                // min(3.6, 5.4) is 3.6, so the 2:1 drawing becomes 720 x 360 and fits the 720 x
                // 540 box.
                Assert.Equal(new Vector3(3.6f, 3.6f, 1), image.rectTransform.localScale);
            }
            finally
            {
                Object.DestroyImmediate(page);
            }
        }
    }
}
