using UnityEngine;

namespace VLPaint.Common
{
    /// <summary>
    /// The layers the paint tools put their objects on and cast their rays against.
    /// </summary>
    public static class SE_PubDef
    {
        /// <summary>Unity's built-in UI layer: the boards drawn on the canvas.</summary>
        public static int uiLayout = 5;
        /// <summary>Scene objects that take graffiti and the boards in front of the camera.</summary>
        public static int staticItemLayer = 8;
        /// <summary>The ground and the lines painted on it.</summary>
        public static int terrainLayer = 9;
        /// <summary>Objects being edited.</summary>
        public static int editLayer = 10;

        public static int uiLayerMask = 1 << uiLayout;
        public static int staticItemLayerMask = 1 << staticItemLayer;
        public static int terrainLayerMask = 1 << terrainLayer;
        public static int EditLayerMask = 1 << editLayer;
    }
}
