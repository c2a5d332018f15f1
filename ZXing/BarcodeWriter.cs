// The Unity build of ZXing.Net's BarcodeWriter (output: Unity Color32 pixels), which the ZXing.Net package lacks;
// written over the package's generic BarcodeWriter<T>.
using UnityEngine;
using ZXing.Rendering;

namespace ZXing
{
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter()
        {
            Renderer = new Color32Renderer();
        }
    }
}
