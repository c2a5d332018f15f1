/*
 * Plays an animated sphere preview in a child RawImage while the object is enabled. On the first
 * enable it looks for WordCloudSphere.gif under the streaming assets folder. If the file exists,
 * it attaches or reuses a UniGifComponent on the image and initializes it with the folder, the
 * file name and the image-component cache path. Later enables resume the animation, disabling
 * pauses it, and destruction deletes it.
 */
using GifPlugin.FreeImage;
using SylaTec;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using _3DPPT_IMAGE;

namespace EltaTix
{
    using SylaTec;
    class WordCloudEntryContent : MonoBehaviour
    {
        private UniGifComponent _gifCompl = null;
        private void OnEnable()
        {
            if (_gifCompl == null)
            {
                Debug.Log("## Uni Output ## module:3DPPTEditor Plugin cls:WordCloudEntryContent func:OnEnable info: Enable 00000 ");
                RawImage img = transform.FindDeepChildComponent<RawImage>("RawImage");
                string imageFilePath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/WordCloud/WordCloudSphere.gif");
                // When the file is missing, _gifCompl stays null, so every later enable repeats
                // the lookup and logs the error again.
                if (File.Exists(imageFilePath))
                {
                    _gifCompl = img.gameObject.GetOrAddComponent<UniGifComponent>();

                    if (_gifCompl != null)
                    {
                        string fileName = Path.GetFileName(imageFilePath);
                        // Removing the file name leaves the folder with its trailing separator;
                        // for example, .../WordCloud/WordCloudSphere.gif gives .../WordCloud/.
                        string gifPath = imageFilePath.Replace(fileName, string.Empty);
                        Debug.Log("## Uni Output ## module:ImageComponent cls:ItemImageComp func:ReflushImage info: gif Path " + gifPath);
                        Debug.Log("## Uni Output ## module:ImageComponent cls:ItemImageComp func:ReflushImage info: gif Name " + fileName);
                        _gifCompl.Init(gifPath, fileName, true, false, true, false, Singleton<ImageCompInitialize>.Instance.CachePath, null);
                    }
                }
                else
                {
                    Debug.LogError("Can't find word cloud gif." + imageFilePath);
                }
            }
            else
            {
                Debug.Log("## Uni Output ## module:3DPPTEditor Plugin cls:WordCloudEntryContent func:OnEnable info: Enable 11111 ");
                // Reached only after a first enable that set up the component, so there is already
                // a gif to resume.
                _gifCompl.Resume();
            }
        }
        private void OnDestroy()
        {
            if (_gifCompl != null)
            {
                Debug.Log("## Uni Output ## module:3DPPTEditor Plugin cls:WordCloudEntryContent func:OnEnable info: Destroy 222222 ");
                _gifCompl.Delete();
            }
        }
        private void OnDisable()
        {
            // Pause and Delete are skipped when no component was set up, as happens when the gif
            // file was missing.
            if (_gifCompl != null)
            {
                Debug.Log("## Uni Output ## module:3DPPTEditor Plugin cls:WordCloudEntryContent func:OnDisable info: Disable 111111 ");
                _gifCompl.Pause();
            }
        }
    }
}
