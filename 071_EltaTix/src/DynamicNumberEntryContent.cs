/*
 * Plays an animated tip GIF from streaming assets on a child RawImage while this object is
 * enabled. The first enable creates and sets up the GIF component. Later enables resume it,
 * disabling pauses it and destroying the object deletes it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using SylaTec;

namespace EltaTix
{
    class DynamicNumberEntryContent : MonoBehaviour
    {
        GifPlugin.FreeImage.UniGifComponent _gifComp = null;

        void OnEnable()
        {
            InitGif();
        }

        void InitGif()
        {
            if (_gifComp == null)
            {
                RawImage rawImg = transform.FindDeepChildComponent<RawImage>("RawImage", true);
                string fullPath = Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/DynamicNumber/EntryTip.gif");
                if (File.Exists(fullPath))
                {
                    _gifComp = rawImg.gameObject.GetOrAddComponent<GifPlugin.FreeImage.UniGifComponent>();
                    string fileName = Path.GetFileName(fullPath);
                    // Removing the file name leaves the folder with its trailing separator, e.g.
                    // .../DynamicNumber/EntryTip.gif gives .../DynamicNumber/.
                    string localPath = fullPath.Replace(fileName, string.Empty);
                    _gifComp.Init(localPath, fileName, true, false, true, false, _3DPPT_IMAGE.Singleton<_3DPPT_IMAGE.ImageCompInitialize>.Instance.CachePath);
                }
                else
                {
                    // When the file is missing, _gifComp stays null, so each later enable repeats
                    // the search.
                    UnityEngine.Debug.LogError("Can't find word cloud gif." + fullPath);
                }
            }
            else
            {
                _gifComp.Resume();
            }
        }

        void OnDestroy()
        {
            _gifComp?.Delete();
        }

        void OnDisable()
        {
            _gifComp?.Pause();
        }
    }
}
