/*
 * Holds the layer names used by the program and resolves each to its Unity layer index once, when
 * the type's static fields are first initialized.
 */
using UnityEngine;
using UnityEngine.UI;
namespace SylaTec
{
    // 用于存储各个tag类型
    public class LayerId
    {
        // 层级名称
        public static string DefaultName = "Default";
        public static string UIName = "UI";
        public static string IgnoreRaycastName = "Ignore Raycast";
        public static string WaterName = "Water";

        public static string SelectableName = "Selectable";
        public static string GizmoLayerName = "GizmoLayer";

        public static string PPTPageName = "PPTPage";
        public static string PPTItemName = "PPTItem";

        public static string SnapshotName = "SnapshotLayer";
        public static string NoSnapshotName = "NoSnapshotLayer";

        // 实际的层级ID
        public static int Default = LayerMask.NameToLayer(DefaultName);
        /// <summary>
        /// Like Default above, each id is looked up once. NameToLayer returns -1 for a name not
        /// defined in the project, and changing a name field later does not update these ids.
        /// </summary>
        public static int UI = LayerMask.NameToLayer(UIName);
        public static int IgnoreRaycast = LayerMask.NameToLayer(IgnoreRaycastName);
        public static int Water = LayerMask.NameToLayer(WaterName);

        public static int Selectable = LayerMask.NameToLayer(SelectableName);
        public static int PPTPage = LayerMask.NameToLayer(PPTPageName);
        public static int PPTItem = LayerMask.NameToLayer(PPTItemName);
        public static int GizmoLayer = LayerMask.NameToLayer(GizmoLayerName);

        public static int SnapshotLayer = LayerMask.NameToLayer(SnapshotName);
        /// <summary>
        /// Static initializers run in text order, so this name must stay above PlayerLayer or that
        /// lookup would see null.
        /// </summary>
        public static string PlayerName = "layer_player";
        public static int PlayerLayer = LayerMask.NameToLayer(PlayerName);
        public static int NoSnapshotLayer = LayerMask.NameToLayer(NoSnapshotName);
    }
}
