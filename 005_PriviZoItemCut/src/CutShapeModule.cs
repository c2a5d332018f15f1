/*
 * Holds the shape module's global settings and entry points. Initlize records the main canvas and
 * the asset bundle path. CreateShape builds a shape either from full item data through a new
 * CutItemShape2D, or from a basic type looked up in ShapeInfo and inserted by Shape2DManager. The
 * current selection is not stored here but pulled from the GetCurrentSelectInstance delegate the
 * host assigns. Screen corners come from a hook in ShapeModuleEvent when one is set, otherwise
 * from the main camera, and GetShape looks wrappers up in CutShapeItemManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SVGImporter;
using PriviZo.ItemCut;
using PriviZo.ShapeComponent;
using System.IO;
using NSVGImporter;
using BasicOperation;
using SVGImporter.Data;
using UnityEngine.UI;

namespace PriviZo.ItemCut
{
    //Shape组件初始化模块
    public class CutShapeModule
    {
        /// <summary>
        /// Created lazily on the first read of Instance, with no locking.
        /// </summary>
        private static CutShapeModule instance = null;
        private List<GameObject> _currentSelectGameObjects;
        /// <summary>
        /// Supplied by the host; CurrentSelectedItemInstance returns null while it is unassigned.
        /// </summary>
        public Func<CutItemShape2D> GetCurrentSelectInstance;
        private Transform _mainCanvas = null;

        /// <summary>
        /// 形状资源存放目录
        /// </summary>
        public string ShapeResDirPath;

        public string ShapeModuleABAssetsPath;

        /// <summary>
        /// 形状尺寸的缩放比例值
        /// </summary>
        public float ShapeScaleValue = 1;

        private CutShapeModule()
        {

        }

        public static CutShapeModule Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CutShapeModule();
                }

                return instance;
            }
        }

        public List<GameObject> CurrentSelectGameObjects
        {
            get
            {
                return _currentSelectGameObjects;
            }
            set
            {
                _currentSelectGameObjects = value;
            }
        }

        public CutItemShape2D CurrentSelectedItemInstance
        {
            get
            {
                if (GetCurrentSelectInstance == null)
                    return null;
                return GetCurrentSelectInstance();
            }
        }

        public string ItemShapeTag
        {
            get;
            set;
        }

        public Texture2D CursorTexture
        {
            get;
            set;
        }

        public Vector2[] CornerViewPort
        {
            get
            {
                // With no hook assigned, the corners are the main camera's normalised viewport
                // rect converted to pixels, in the order bottom-left, top-left, top-right,
                // bottom-right; a full-screen rect (0,0,1,1) on a 1920x1080 screen gives (0,0),
                // (0,1080), (1920,1080), (1920,0).
                if (ShapeModuleEvent.GetCornerVisibleStateFunc == null)
                {
                    Rect rectMainCamera = Camera.main.rect;
                    Vector2[] loCornerViewPort = new Vector2[] { new Vector2(rectMainCamera.x * Screen.width, rectMainCamera.y * Screen.height),
                                                        new Vector2(rectMainCamera.x * Screen.width, (rectMainCamera.y + rectMainCamera.height) * Screen.height),
                                                            new Vector2((rectMainCamera.x + rectMainCamera.width) * Screen.width, (rectMainCamera.y + rectMainCamera.height) * Screen.height),
                                                        new Vector2((rectMainCamera.x + rectMainCamera.width) * Screen.width, (rectMainCamera.y) * Screen.height)};
                    return loCornerViewPort;
                }
                return ShapeModuleEvent.GetCornerVisibleStateFunc();
            }
        }

        public Transform MainCanvas
        {
            get
            {
                return _mainCanvas;
            }

            set
            {
                _mainCanvas = value;
            }
        }

        public void Initlize(Transform transMainCanvas, string abAssetsPath)
        {
            // Both arguments are checked before anything is assigned, so a failed call leaves
            // MainCanvas and ShapeModuleABAssetsPath as they were.
            if (null == transMainCanvas)
            {
                Debug.LogError("MainCanvas is null, Shape Module Initlize fail");
                return;
            }

            if (string.IsNullOrEmpty(abAssetsPath))
            {
                Debug.LogError("res Path is null or Empty, Shape Module Initlize fail");
                return;
            }

            MainCanvas = transMainCanvas;
            ShapeModuleABAssetsPath = abAssetsPath;
        }

        public GameObject CreateShape(IItemDataShape2D itemDataShape2D, Transform parent, string name = "DefaultShape")
        {
            if (itemDataShape2D == null)
            {
                Debug.LogError("## Uni Error ## Cls:CutShapeModule  Func:CreateShape  Info:itemDataShape2D is null");
                return null;
            }

            if (itemDataShape2D.ShapeType == CutShapeBasicType.none)
            {
                Debug.LogError("## Uni Error ## Cls:CutShapeModule  Func:CreateShape  Info:IItemDataShape2D ShapeType can't be none");
                return null;
            }

            // A null parent is only logged; creation continues and Create receives a null parent
            // GameObject.
            if (parent == null)
            {
                Debug.LogError("## Uni Error ## Cls:CutShapeModule  Func:CreateShape  Info:parent Transform is null");
            }
            CutItemShape2D item = new CutItemShape2D(itemDataShape2D);
            // Root is read after Create returns, then renamed and handed back to the caller.
            item.Create(parent == null ? null : parent.gameObject, null);
            item.Root.name = name;

            return item.Root;
        }

        public GameObject CreateShape(CutShapeBasicType shapeType, Transform parent, string name = "DefaultShape")
        {
            if (parent == null)
            {
                Debug.LogWarning("## Uni Error ## Cls:CutShapeModule  Func:CreateShape  Info:parent Transform is null");
            }

            // This overload has none of the null or none-type checks of the data overload and
            // passes the shape's group, type and SVG content straight to Shape2DManager.
            Shape shape = ShapeInfo.Instance.GetShape(shapeType);
            var obj = Shape2DManager.Instance.InsertShape(shape.GroupType, shape.ShapeType, shape.SvgContent, parent, name);

            return obj;
        }

        public CutItemShape2D GetShape(GameObject gameObject)
        {
            // Returns null for a null object or one never registered with CutShapeItemManager.
            return CutShapeItemManager.Instance.GetItemShape(gameObject);
        }
    }
}
