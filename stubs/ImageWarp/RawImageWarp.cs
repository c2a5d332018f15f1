// Stands in for Image Warp's Fenderrio.ImageWarp.RawImageWarp: a RawImage whose four corners are offset to warp it;
// the offsets are kept and nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace Fenderrio.ImageWarp
{
    public class RawImageWarp : RawImage
    {
        public Vector3 cornerOffsetTL;
        public Vector3 cornerOffsetTR;
        public Vector3 cornerOffsetBL;
        public Vector3 cornerOffsetBR;
    }
}
