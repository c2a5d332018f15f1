/*
 * Carries the setup values for layers, tags, the resource path, selection and shortcuts;
 * TagLayerManager.Initialize copies the layer and tag fields out of it.
 */
using UnityEngine;

namespace BasicOperation
{
    public class ConfigParams
    {
        public ConfigParams()
        {
            // If no layer is named EditLayer, NameToLayer returns -1, and C# masks the shift count
            // to 31, which gives int.MinValue.
            maskedLayerBinary = 1 << LayerMask.NameToLayer("EditLayer");

            shortcutConfig = new ShortcutConfig();
        }

        public Camera mainRenderCamera;

        /// <summary>
        /// -1 has every bit set, and ContainsLayer treats it as any layer.
        /// </summary>
        public int unSelectableLayerBinary = -1;
        public int selectableLayerBinary;

        public int gizmoLayerIdx;

        public int maskedLayerBinary;

        public string rootItemTag;

        public string resourcePath;

        public bool bPreciseSelection = true;

        public ShortcutConfig shortcutConfig;


        public bool enableAngleAdsorbent = true;
        public float adsorbentAngle = 45;
        public float angleAdsorbentAmount = 10;

        public float DynamicGizmoFrameScale = 0.8f;

        /// <summary>
        /// 同时操作2D图标的时候是否统一重新计算/演示其包围框
        /// </summary>
        public bool single2DGizmo = true;
    }
}
