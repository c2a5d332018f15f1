// The 3D text engine's own start (its missing file, written from its caller, the editor's start in 071): the fonts
// loaded through FreeType and the text bundle's materials, cursors and configs pooled on the frame loop.
using ND3DPPTCommon;

namespace PriviZo.FlyingText3D
{
    public class Text3DComponent
    {
        /// <summary>
        /// Loads the fonts now and the text bundle at abPath over the next frames;
        /// Text3DSetting.onInitComplete tells when the bundle is in.
        /// </summary>
        public void Initialize(string abPath)
        {
            FlyingText.Initialize();
            Task.CreateTask(Text3DSetting.InitTextSetting(abPath), true);
        }
    }
}
