// The 3D text engine's own layers (its missing file, written from its callers): the layers Text3DSetting names for text and UI.
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    internal class LayerID
    {
        public static int LayerText3D
        {
            get { return LayerMask.NameToLayer(Text3DSetting.TextLayerName); }
        }

        public static int LayerUI
        {
            get { return LayerMask.NameToLayer(Text3DSetting.UILayerName); }
        }
    }
}
