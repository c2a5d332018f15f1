using System;
using System.IO;
using PriviZo.PPTPage;
using UnityEngine;
using UnityEngine.UI;

namespace ImageBgComponent
{
    /// <summary>
    /// The image background scene (the part's missing main class, written from its callers in 045, 071 and 072): one
    /// backdrop object showing a page's scene picture (a still picture, or a GIF played by GifPlayerComponent) behind
    /// the slide, fitted to the main camera's view by FitInCamera. Hidden while no picture is set.
    /// </summary>
    public class ImageScene
    {
        private static ImageScene _instance;

        public static ImageScene Instance
        {
            get { return _instance ?? (_instance = new ImageScene()); }
        }

        /// <summary>The backdrop object, or null before Initialize and after Release.</summary>
        public GameObject GObject { get; private set; }

        private ImageScene()
        {
        }

        /// <summary>Makes the (hidden) backdrop for the program's window.</summary>
        public void Initialize(IntPtr hwnd)
        {
            if (GObject != null)
            {
                return;
            }
            GObject = new GameObject("ImageScene", typeof(RectTransform), typeof(Canvas), typeof(RawImage));
            GObject.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            GObject.AddComponent<FitInCamera>().MainHwnd = hwnd;
            GObject.SetActive(false);
        }

        public void Release()
        {
            if (GObject != null)
            {
                UnityEngine.Object.Destroy(GObject);
                GObject = null;
            }
        }

        /// <summary>Shows the picture at path as the backdrop.</summary>
        public void SetPageBackdropImage(string path)
        {
            Show(path);
        }

        /// <summary>Makes the picture at path the page's scene picture and shows it.</summary>
        public void SetPageBackdropImage(PageInstance page, string path)
        {
            if (page != null)
            {
                page.ImageScenePath = path;
            }
            Show(path);
        }

        /// <summary>Takes the page's scene picture away and hides the backdrop.</summary>
        public void HidePageBackdropImage(PageInstance page)
        {
            if (page != null)
            {
                page.ImageScenePath = string.Empty;
            }
            if (GObject != null)
            {
                GObject.SetActive(false);
            }
        }

        private void Show(string path)
        {
            if (GObject == null)
            {
                return;
            }
            var gif = GObject.GetComponent<GifPlayerComponent>();
            if (gif != null)
            {
                gif.DestroyGif();
            }
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogWarning("ImageScene: no picture " + path);
                GObject.SetActive(false);
                return;
            }
            var image = GObject.GetComponent<RawImage>();
            if (Path.GetExtension(path).Equals(".gif", StringComparison.OrdinalIgnoreCase))
            {
                (gif ?? GObject.AddComponent<GifPlayerComponent>()).PlayGif(new GifAsset { ResPath = path });
            }
            else
            {
                var texture = new Texture2D(2, 2);
                if (!texture.LoadImage(File.ReadAllBytes(path)))
                {
                    Debug.LogWarning("ImageScene: not a picture " + path);
                    GObject.SetActive(false);
                    return;
                }
                texture.name = Path.GetFileNameWithoutExtension(path);
                image.texture = texture;
            }
            GObject.SetActive(true);
            GObject.GetComponent<FitInCamera>().FitByWindow();
        }
    }
}
