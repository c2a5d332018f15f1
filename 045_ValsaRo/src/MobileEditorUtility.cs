/*
 * Computes the scale used to place a slide page in 3D from the page's data size, a layout version
 * and the main camera's aspect; SceneComponent passes it to the scene track controller as the
 * ratio callback.
 */
using GalroRo;
using SylaTec;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using System;

namespace ValsaRo
{
    class MobileEditorUtility
    {
        /// <summary>
        /// 世界空间中PPT转换到3D空间中的缩放值
        /// </summary>
        /// <param name="file"></param>
        /// <param name="pageIndex"></param>
        /// <param name="isWorld"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        internal static float GetRatioInPPTX2Screen(FileInstance file, int pageIndex, bool isWorld, int version)
        {
            PageInstance page = file?.GetPage(pageIndex);

            float width = 0;
            float height = 0;

            if (page != null && page.Data != null)
            {
                width = page.Data.Width;
                height = page.Data.Height;
            }
            float ret = 1.0f;
            // A width of 0 also covers a null file, page or page data, and the scale stays 1.
            if (width == 0)
            {
                return ret;
            }
            float visualH = 33.87f / (width / 28.346f);
            float visualW = visualH;


            float ratio = width / 16.0f;
            // piex is the height when the width is scaled to 16, so above 9 means taller than
            // 16:9; 1920x1080 gives 9 and keeps visualW equal to visualH, about 0.5, and versions
            // other than 0 and 1 keep them equal too.
            float piex = height / ratio;

            if (version == 0)
            {
                if (piex > 9)
                {
                    visualW = 19.05f / (height / 28.346f);
                    visualW *= 1080.0f / height;
                }
                else
                {
                    visualW *= 1920.0f / width;
                }
            }
            else if(version == 1)
            {
                if (piex > 10)
                {
                    visualW = 19.05f / (height / 28.346f);
                }
            }

           

            double aspect = Math.Round(CameraManager.MainCamera.pixelWidth * 1.0f / CameraManager.MainCamera.pixelHeight, 2);
            // The rounded aspect is divided by 16:9, so 1.78 for a 1920x1080 camera gives about
            // 1.001; isWorld picks visualW, otherwise visualH is scaled by this.
            float referticalRatio = (float)aspect / 1.7777778f;

            ret = isWorld ? visualW : referticalRatio * visualH;
            return ret;
        }
    }
}
