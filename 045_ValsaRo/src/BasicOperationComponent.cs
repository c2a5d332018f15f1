/*
 * Configures the plugin that selects and transforms objects with gizmos. It targets the main
 * camera, makes the Selectable layer selectable and the UI layer unselectable, loads the plugin's
 * bundle and turns keyboard shortcuts off. After plugin init it adjusts gizmo sizes and the
 * selection-box style and colour. It also destroys every EditorObjectSelection except the
 * singleton instance. Release does nothing.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using BasicOperation;
using SylaTec;

namespace ValsaRo
{
    internal class BasicOperationComponent : IComponent
    {
        public string ComponentName { get { return "基础操作"; } }
        #region IComponent

        public void Init(string tempDirctory)
        {
            ConfigParams configParams = new ConfigParams();
            configParams.mainRenderCamera = SylaTec.CameraManager.MainCamera;
            // A layer id n becomes the mask bit 1 << n (id 3 gives 8), while the gizmo layer is
            // passed as a plain index, not a mask.
            configParams.selectableLayerBinary = 1 << LayerId.Selectable;
            configParams.gizmoLayerIdx = LayerId.GizmoLayer;
            configParams.unSelectableLayerBinary = 1 << LayerId.UI;
            configParams.resourcePath =  Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/BasicOperation/basicoperationres.ab");
            configParams.shortcutConfig.isSupportShortcut = false;
            configParams.shortcutConfig.handlePositionAdapt = false;
            configParams.shortcutConfig.limitMoveStepRange = false;
            configParams.shortcutConfig.moveShortcutDelta = 0.1f;
            BasicOperationPlugin.Instance.Init(configParams);
            EasyGizmoManager.GIZMO_FRAME_WIDTH = 2;
            EasyGizmoManager.ROTATE_RADIUS_EXPAND = 15f;
            MonoSingletonBase<EditorObjectSelection>.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxStyle = ObjectSelectionBoxStyle.Curve;
            MonoSingletonBase<EditorObjectSelection>.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxLineColor = new Color32(255, 192, 0, 255);
            BasicOperation.CameraManager.Instance.GizmoCam.depth = 0;
            // Runs after the settings above, which went to the singleton, so any other instance
            // found is destroyed and only the configured one remains.
            EditorObjectSelection[] attrData = UnityEngine.Object.FindObjectsOfType(typeof(EditorObjectSelection)) as EditorObjectSelection[];
            for (int i = 0; i < attrData.Length; i++)
            {
                if (attrData[i] != MonoSingletonBase<EditorObjectSelection>.Instance)
                {
                    UnityEngine.Object.Destroy(attrData[i]);
                }
            }
        }

        public void Release()
        {
        }

        #endregion
    }
}
