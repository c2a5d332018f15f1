/*
 * Acts as the public entry point of the shape component: a lazily created singleton that holds the
 * canvas, asset path and selection state, and that creates shapes either from caller-supplied data
 * or from a predefined type. Initlize should run first to store the canvas and asset bundle path.
 * Custom shapes are built by constructing an ItemShape2D and calling Create, predefined ones are
 * fetched from ShapeInfo and inserted through Shape2DManager, and lookups go to ShapeItemManager.
 */
using SVGImporter;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ShapeComponent
{
    public class ShapeModule
    {
        public float ShapeScaleValue = 1f;
        List<GameObject> _currentSelectGameObjects;
        public Func<ItemShape2D> GetCurrentSelectInstance;
        Transform _mainCanvas;
        public string ShapeResDirPath;
        public string ShapeModuleABAssetsPath;
        /// <summary>
        /// Created on first access without a lock, unlike ShapeItemManager's instance.
        /// </summary>
        static ShapeModule instance = null;

        private ShapeModule() { }
        public static ShapeModule Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ShapeModule();
                }
                return instance;
            }
        }

        public List<GameObject> CurrentSelectGameObjects
        {
            get => _currentSelectGameObjects;
            set => _currentSelectGameObjects = value;
        }

        public ItemShape2D CurrentSelectedItemInstance
        {
            get
            {
                // The selected item comes from a delegate the host assigns; with none assigned,
                // there is no selection.
                if (GetCurrentSelectInstance == null)
                {
                    return null;
                }
                else
                {
                    return GetCurrentSelectInstance();
                }
            }
        }

        public string ItemShapeTag { get; set; }
        public Texture2D CursorTexture { get; set; }

        public Vector2[] CornerViewPort
        {
            get
            {
                // Without an override, the corners are screen pixels computed from the main
                // camera's normalized viewport rect, in the order bottom-left, top-left,
                // top-right, bottom-right; for rect (0, 0, 1, 1) on a 1920×1080 screen they are
                // (0, 0), (0, 1080), (1920, 1080), (1920, 0).
                if (ShapeModuleEvent.GetCornerVisibleStateFunc == null)
                {
                    var rect = Camera.main.rect;
                    Vector2[] corner = new Vector2[4];
                    corner[0] = new Vector2(rect.x * Screen.width, rect.y * Screen.height);
                    corner[1] = new Vector2(rect.x * Screen.width, (rect.y + rect.height) * Screen.height);
                    corner[2] = new Vector2((rect.x + rect.width) * Screen.width, (rect.y + rect.height) * Screen.height);
                    corner[3] = new Vector2((rect.x + rect.width) * Screen.width, rect.y * Screen.height);
                    return corner;
                }
                else
                {
                    return ShapeModuleEvent.GetCornerVisibleStateFunc();

                }
            }
        }

        public Transform MainCanvas
        {
            get => _mainCanvas;
            set => _mainCanvas = value;
        }
        /// <summary>
        /// 初始化图形模块
        /// </summary>
        /// <param name="transMainCanvas">父节点信息</param>
        public void Initlize(Transform transMainCanvas,string abAssetsPath)
        {
            // Both checks run before any assignment, so a failed call leaves the previous canvas
            // and path untouched.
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

        /// <summary>
        /// 创建图形（自定义）
        /// </summary>
        /// <returns></returns>
        public GameObject CreateShape(IItemDataShape2D itemDataShape2D, Transform parent,string name="DefaultShape")
        {
            if (itemDataShape2D==null)
            {
                Debug.LogError("itemDataShape2D is null");
                return null;
            }
            if (itemDataShape2D.ShapeType==ShapeBasicType.none)
            {
                Debug.LogError("IItemDataShape2D ShapeType can't be none");
                return null;
            }
            // A null parent only logs a warning; the shape is still created with no parent object.
            if (parent==null)
            {
                Debug.LogWarning("parent Transform is null");
            }
            // The data object is handed to the new ItemShape2D, and its Root GameObject is what
            // the caller receives.
            ItemShape2D itemShape2D = new ItemShape2D(itemDataShape2D);
            itemShape2D.Create(parent==null?null:parent.gameObject, null);
            itemShape2D.Root.name = name;
            return itemShape2D.Root;
        }
        /// <summary>
        /// 创建图形（已定义类型）
        /// </summary>
        /// <returns></returns>
        public GameObject CreateShape(ShapeBasicType shapeType, Transform parent,string name="DefaultShape")
        {
            if (parent == null)
            {
                Debug.LogWarning("parent Transform is null");
            }
            // The predefined type is resolved to its group, shape type and SVG content, which
            // Shape2DManager turns into a GameObject under parent.
            Shape shape = ShapeInfo.Instance.GetShape(shapeType);
            GameObject gameObject = Shape2DManager.Instance.InsertShape(shape.GroupType, shape.ShapeType, shape.SvgContent, parent, name);
            return gameObject;
        }

        /// <summary>
        /// 获取图形信息
        /// </summary>
        /// <param name="gameObject">图形对象</param>
        /// <returns></returns>
        public ItemShape2D GetShape(GameObject gameObject)
        {
            // Returns null for any object that was never registered with ShapeItemManager.
            return ShapeItemManager.Instance.GetItemShape(gameObject);
        }
    }
}
