/*
 * Holds the layer masks, the gizmo layer index and the root item tag for the editing tools in one
 * lazily created instance. Initialize copies them from a ConfigParams; until it runs, they read as
 * 0 and the tag as null. The Default, UI and terrain layer indices are looked up by name on first
 * use and cached. ContainsLayer tests one mask against another, with -1 meaning any layer.
 */
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// Tag布局管理
    /// </summary>
    public class TagLayerManager
    {
        private TagLayerManager()
        {
        }

        private static TagLayerManager _instance;
        private static object locker = new object();
        public static TagLayerManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // This uses the same double-checked creation as CameraManager.Instance, so
                    // only one instance is built even when threads race.
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new TagLayerManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private int maskedLayerBinary;
        private int selectableLayerBinary;
        private int unSelectableLayerBinary;
        /// <summary>
        /// Read by CameraManager when it sets the gizmo camera's culling mask to 1 &lt;&lt; this
        /// index.
        /// </summary>
        private int gizmoLayerIdx;

        /// <summary>
        /// -1 marks a layer not yet looked up. NameToLayer also returns -1 for an undefined layer,
        /// so a missing layer is looked up again on every read.
        /// </summary>
        private int defaultLayerIdx = -1;
        private int uiLayerIdx = -1;
        private int terrainLayerIdx = -1;

        private string rootItemTag;

        public int SelectableLayerBinary
        {
            get
            {
                return this.selectableLayerBinary;
            }
        }

        /// <summary>
        /// 这个层仅仅渲染gizmo
        /// </summary>
        public int GizmoLayerIdx
        {
            get
            {
                return this.gizmoLayerIdx;
            }
        }

        public int UnSelectableLayerBinary
        {
            get
            {
                return this.unSelectableLayerBinary;
            }
        }

        /// <summary>
        /// 被遮挡了的层，就是我们操作框的那个层
        /// </summary>
        public int MaskedLayerBinary
        {
            get
            {
                return this.maskedLayerBinary;
            }
        }

        public int DefaultLayerIdx
        {
            get
            {
                if (this.defaultLayerIdx == -1)
                {
                    this.defaultLayerIdx = LayerMask.NameToLayer("Default");
                }
                return this.defaultLayerIdx;
            }
        }

        public int UiLayerIdx
        {
            get
            {
                if (this.uiLayerIdx == -1)
                {
                    this.uiLayerIdx = LayerMask.NameToLayer("UI");
                }
                return this.uiLayerIdx;
            }
        }

        public int TerrainLayerIdx
        {
            get
            {
                if (this.terrainLayerIdx == -1)
                {
                    this.terrainLayerIdx = LayerMask.NameToLayer("terrain");
                }

                return this.terrainLayerIdx;
            }
        }

        public string RootItemTag
        {
            get
            {
                return this.rootItemTag;
            }
        }

        /// <summary>
        /// The values are copied, so later changes to param are not seen here. Call this before
        /// CameraManager builds the gizmo camera, which reads GizmoLayerIdx.
        /// </summary>
        public void Initialize(ConfigParams param)
        {
            this.selectableLayerBinary = param.selectableLayerBinary;
            this.gizmoLayerIdx = param.gizmoLayerIdx;
            this.unSelectableLayerBinary = param.unSelectableLayerBinary;
            this.maskedLayerBinary = param.maskedLayerBinary;
            this.rootItemTag = param.rootItemTag;
        }

        /// <summary>
        /// 判断一个图层是不是包含了另一个
        /// </summary>
        /// <param name="targetLayerBinary"></param>
        /// <param name="resLayerBinary"></param>
        /// <returns></returns>
        public bool ContainsLayer(int targetLayerBinary, int resLayerBinary)
        {
            // Checked before the bit test, because -1 has every bit set but the bit test alone
            // would not match a zero mask.
            if (targetLayerBinary == -1)        // -1代表任何图层
            {
                return true;
            }

            // Any shared bit counts. Example: target 0b0110 and res 0b0100 give 4, which is true;
            // target 0b0011 and res 0b0100 give 0, which is false.
            int result = targetLayerBinary & resLayerBinary;
            return (result != 0);
        }
    }
}
