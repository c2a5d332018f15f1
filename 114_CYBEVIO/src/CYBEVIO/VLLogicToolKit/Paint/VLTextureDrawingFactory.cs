/*
 * Builds drawing boards from prefabs in two forms. One is a panel under a canvas that follows a 3D
 * target; the other is a board fixed in front of the camera. Each form adds a P3D_Paintable to the
 * board's drawing surface, wraps the instance in a VLTextureDrawingBoard with a fresh GUID and
 * calls its Init. The follow-panel prefab and a shared container are made once on first use and
 * kept until Clear destroys them.
 */
namespace CYBEVIO.VLLogicToolKit.Paint
{
    using System;
    using UnityEngine;
    using CYBEVIO.VLPaint;
    using global::VLPaint.Common;
    using global::VLPaint.PelmeNo;

    public class VLTextureDrawingFactory : IVLSingleton<VLTextureDrawingFactory>
    {
        /// <summary>
        /// PrefabPath is used by the camera board and TablePrefabPath by Create.
        /// </summary>
        public readonly string PrefabPath = "DLLInside/Prefabs/VLTextureDrawingBoard";
        public readonly string TablePrefabPath = "DLLInside/Prefabs/VLTableDrawingBoard";
        private GameObject tempItem = null;
        /// <summary>
        /// Parent of every board made by Create. If it is first made without a canvas, it stays a
        /// plain root object and later canvases are not used for it.
        /// </summary>
        private GameObject container = null;
        private Camera camera = null;

        public VLTextureDrawingBoard Create(GameObject target = null, bool isCreateOnAwake = false, Canvas canvas = null)
        {
            if (tempItem == null)
            {
                tempItem = ResourceLoaderHelper.Instance.LoadAssetByName<GameObject>(TablePrefabPath);
            }
            var instance = GameObject.Instantiate(tempItem);
            if (container == null)
            {
                // The container is anchored at the canvas's lower-left corner with zero size, so
                // boards' anchoredPosition matches screen coordinates measured from the bottom
                // left. Being the first sibling, it draws behind the canvas's other UI.
                container = new GameObject("VLTextureDrawingBoards");
                if (canvas)
                {
                    container.transform.SetParent(canvas.transform);
                    var rect = container.AddComponent<RectTransform>();
                    rect.anchorMin = Vector2.zero;
                    rect.anchorMax = Vector2.zero;
                    rect.sizeDelta = Vector2.zero;
                    container.transform.localScale = Vector3.one;
                    container.transform.SetAsFirstSibling();
                }
            }
            instance.transform.SetParent(container.transform);
            var transformHandler = instance.AddComponent<VLDrawingBoardTransformHandler>();
            transformHandler.SetFollowTarget(target);
            transformHandler.SetOffset(Vector3.right * 5);
            transformHandler.SetCanvas(canvas);
            var btnCloseHandle = instance.GetComponentInChildren<UnityEngine.UI.Button>();
            // Both the close button's click and a mouse press on it hide the board through the
            // transform handler.
            var operateHandler = btnCloseHandle.gameObject.AddComponent<VLDrawingBoardOperateHandler>();
            btnCloseHandle.onClick.AddListener(operateHandler.OnBtnClose);
            var paintable = instance.transform.Find("Board/DrawingBoard");
            // Puts the surface on the UI layer.
            paintable.gameObject.layer = SE_PubDef.uiLayout;
            var drawingBoard = new VLTextureDrawingBoard();
            
            if (paintable)
            {
                var paintable2 = paintable.gameObject.AddComponent<P3D_Paintable>();
                drawingBoard.Paintable = paintable2;
                paintable2.CreateOnAwake = isCreateOnAwake;
                paintable2.DuplicateOnAwake = true;                
            }
            // A new GUID for every board, so two boards made from the same target still differ.
            drawingBoard.GUID = Guid.NewGuid().ToString();
            drawingBoard.Display = instance;
            drawingBoard.Init();
            return drawingBoard;
        }
        /// <summary>
        /// 镜头前的绘画自板
        /// </summary>
        /// <param name="positionOffset"></param>
        /// <param name="isCreateOnAwake"></param>
        /// <returns></returns>
        public VLTextureDrawingBoard CreateLookCameraDrawBoard(Vector3 positionOffset, bool isCreateOnAwake = false)
        {
            // Loaded on every call; unlike Create, this prefab is not cached.
            var instance = GameObject.Instantiate(ResourceLoaderHelper.Instance.LoadAssetByName<GameObject>(this.PrefabPath));
            if (!camera)
            {
                camera = Camera.main;
            }
            var cameraGo = camera.gameObject;
            if (cameraGo == null) return null;
            // Parenting with worldPositionStays false makes positionOffset relative to the camera,
            // and the board is turned half round about y.
            instance.transform.SetParent(cameraGo.transform, false);
            instance.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            instance.transform.localPosition = positionOffset;
            // This handler gets no follow target or canvas, so it only animates scale;
            // SetToolPosition returns early.
            instance.AddComponent<VLDrawingBoardTransformHandler>();
            var canvas = instance.GetComponentInChildren<Canvas>();
            canvas.gameObject.SetActive(false);
            var paintable = instance.transform.Find("DrawingBoard");
            paintable.localPosition = Vector3.zero;
            // Uses the static-item layer instead of the UI layer used by Create.
            paintable.gameObject.layer = SE_PubDef.staticItemLayer;
            var board = paintable.gameObject.GetComponent<Renderer>().material;
            if (board)
            {
                // 5000 is the top of Unity's render queue range, so the board draws after all
                // other geometry.
                board.renderQueue = 5000;
            }
            var drawingBoard = new VLTextureDrawingBoard();
            if (paintable)
            {
                var paintable2 = paintable.gameObject.AddComponent<P3D_Paintable>();
                drawingBoard.Paintable = paintable2;
                // The surface texture is created at 1700 by 1700.
                paintable2.CreateWidth = 1700;
                paintable2.CreateHeight = 1700;
                paintable2.CreateOnAwake = isCreateOnAwake;
                paintable2.DuplicateOnAwake = true;
            }
            drawingBoard.GUID = Guid.NewGuid().ToString();
            drawingBoard.Display = instance;
            drawingBoard.Init();
            return drawingBoard;
        }

        public void SetCamera(Camera camera)
        {
            this.camera = camera;
        }

        public void Clear()
        {
            // Destroying the container also destroys every board Create placed under it; the next
            // Create reloads the prefab and rebuilds the container.
            GameObject.Destroy(tempItem);
            tempItem = null;
            GameObject.Destroy(container);
            container = null;
        }
    }
}
