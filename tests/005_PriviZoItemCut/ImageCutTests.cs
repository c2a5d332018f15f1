/*
 * Checks picture cutting: a picture object shaped like the one the image component builds, a free
 * rectangular cut started through ImageCutManager, and what the test expects of it. During the cut
 * the selection box turns into a white dashed frame, and afterwards it goes back. The cut shape is
 * sized and parented under the picture, the cut can be confirmed, and the frame has move limits.
 * Each test initializes ItemCutModule first; in finally it releases the module, clears gizmos and
 * selection, and destroys the picture and the shape manager's canvas, so no cut state or objects
 * carry into the next test.
 */
using BasicOperation;
using PriviZo.ItemCut;
using Tests.BasicOperation;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.ItemCut
{
    public class ImageCutTests : IClassFixture<BasicOperationFixture>
    {
        // A picture item as the image component builds it: its raw image, collider and frame children.
        private static GameObject MakeImage()
        {
            // The 200x100 size matches ImgWidth and ImgHeight in the cut data below, so the move
            // limits are worked out against the same picture size.
            var image = new GameObject("Image", typeof(RectTransform));
            ((RectTransform)image.transform).sizeDelta = new Vector2(200, 100);
            image.AddComponent<RawImage>();
            image.AddComponent<BoxCollider>();
            new GameObject("frame", typeof(RectTransform)).transform.SetParent(image.transform, false);
            new GameObject("frame_preview", typeof(RectTransform)).transform.SetParent(image.transform, false);
            return image;
        }

        [Fact]
        public void AFreeCutShowsTheDashedFrameAndConfirmingKeepsTheCutShape()
        {
            ItemCutModule.Instance.Initialize();
            GameObject image = MakeImage();
            var selection = EditorObjectSelection.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings;
            // Set to MaterialRenderer beforehand so the test can tell the switch to DashLine
            // during the cut from the style restored after confirming.
            selection.SelectionBoxStyle = ObjectSelectionBoxStyle.MaterialRenderer;
            try
            {
                var data = new ItemImgCutData
                {
                    TransModel = image.transform, ItemId = "img1", ContentType = ItemContentType.IMAGE, CutMode = ImageCutMode.Free,
                    CutShapeId = CutShapeBasicType.rectangle, ImgWidth = 200, ImgHeight = 100, CutSize = new Vector2(120, 80),
                };
                // The instance is handed the style and line colour in force now, and after
                // ConfirmCutting the test expects that style back on the selection settings.
                var cut = new ImageCutInstance(data) { selectionBoxStyle = selection.SelectionBoxStyle, selectionBoxLineColor = selection.SelectionBoxLineColor };

                Assert.True(ImageCutManager.Instance.BeginCutImage(cut));
                Assert.Equal(ObjectSelectionBoxStyle.DashLine, selection.SelectionBoxStyle);
                Assert.Equal(Color.white, selection.SelectionBoxLineColor);
                // The cut shape's root is expected as a direct child of the picture, sized to
                // CutSize rather than to the picture.
                Assert.Same(image.transform, cut.CutShape.Root.transform.parent);
                Assert.Equal(new Vector2(120, 80), ((RectTransform)cut.CutShape.Root.transform).sizeDelta);

                // Confirming marks the data as cut, keeps the instance in the manager's list and
                // leaves only the cut shape's root selected.
                Assert.True(ImageCutManager.Instance.ConfirmCutting(true));
                Assert.True(cut.CutData.IsCutted);
                Assert.Contains(cut, ImageCutManager.Instance.CutImageInstances);
                Assert.Equal(ObjectSelectionBoxStyle.MaterialRenderer, selection.SelectionBoxStyle);
                Assert.Equal(new[] { cut.CutShape.Root }, SelectionManager.Instance.SelectedGameObjectList);
            }
            finally
            {
                ItemCutModule.Instance.Release();
                EasyGizmoManager.Instance.ClearGizmos();
                SelectionManager.Instance.ClearSelection();
                Object.DestroyImmediate(image);
                // The shape manager's drawing canvas, made on its first use.
                Object.DestroyImmediate(Shape2DManager.Instance.DragEvent.CurrentRect.gameObject);
            }
        }

        [Fact]
        public void TheCutFrameMayMoveUntilItsCornersMeetThePictureCorners()
        {
            ItemCutModule.Instance.Initialize();
            GameObject image = MakeImage();
            try
            {
                var data = new ItemImgCutData
                {
                    TransModel = image.transform, ItemId = "img2", ContentType = ItemContentType.IMAGE, CutMode = ImageCutMode.Free,
                    CutShapeId = CutShapeBasicType.rectangle, ImgWidth = 200, ImgHeight = 100, CutSize = new Vector2(120, 80),
                };
                Assert.True(ImageCutManager.Instance.BeginCutImage(new ImageCutInstance(data)));
                ImageCutMask mask = ImageCutManager.Instance.CurentCutInstance.CutShape.Root.GetComponent<ImageCutMask>();

                // Fills CutBorder's moveCriticalValue_Bl with the negative room to the picture's
                // bottom-left corner and moveCriticalValue_Tr with the positive room to its
                // top-right. Each is half the size difference: (200-120)/2 = 40 across and
                // (100-80)/2 = 10 up and down.
                mask.CaculateCutMaskMoveLimit();

                // The 120x80 frame in the middle of the 200x100 picture: 40 and 10 to spare on each side.
                Assert.Equal(-40f, mask.CutBorder.moveCriticalValue_Bl.x, 3);
                Assert.Equal(-10f, mask.CutBorder.moveCriticalValue_Bl.y, 3);
                Assert.Equal(40f, mask.CutBorder.moveCriticalValue_Tr.x, 3);
                Assert.Equal(10f, mask.CutBorder.moveCriticalValue_Tr.y, 3);
                ImageCutManager.Instance.ExitCutting();
            }
            finally
            {
                ItemCutModule.Instance.Release();
                EasyGizmoManager.Instance.ClearGizmos();
                SelectionManager.Instance.ClearSelection();
                Object.DestroyImmediate(image);
                Object.DestroyImmediate(Shape2DManager.Instance.DragEvent.CurrentRect.gameObject);
            }
        }
    }
}
