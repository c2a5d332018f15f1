using System;
using System.Collections.Generic;
using System.IO;
using PriviZo.PPTPage;
using UnityEngine;

namespace ImageBgComponent
{
    /// <summary>
    /// The picture background behind the slides: one object (GObject, a quad kept filling the camera's view by
    /// FitInCamera) showing the picture file set for the scene or for a page; a page's own picture wins while it
    /// is set, and hiding it goes back to the scene's.
    /// </summary>
    public class ImageScene
    {
        private static readonly ImageScene instance = new ImageScene();

        public static ImageScene Instance
        {
            get { return instance; }
        }

        public GameObject GObject { get; private set; }

        private readonly Dictionary<PageInstance, string> _pageImages = new Dictionary<PageInstance, string>();
        private string _sceneImage;
        private Texture2D _texture;

        private ImageScene()
        {
        }

        public void Initialize(IntPtr mainHwnd)
        {
            if (GObject != null)
            {
                return;
            }
            GObject = GameObject.CreatePrimitive(PrimitiveType.Quad);
            GObject.name = "ImageScene";
            GObject.GetComponent<Renderer>().material = new Material(Shader.Find("Unlit/Texture"));
            FitInCamera fit = GObject.AddComponent<FitInCamera>();
            fit.MainHwnd = mainHwnd;
            GObject.SetActive(false);
        }

        public void Release()
        {
            _pageImages.Clear();
            _sceneImage = null;
            if (GObject != null)
            {
                UnityEngine.Object.Destroy(GObject);
                GObject = null;
            }
            _texture = null;
        }

        /// <summary>
        /// The scene's picture (an empty path takes it away).
        /// </summary>
        public void SetPageBackdropImage(string path)
        {
            _sceneImage = path;
            Show(path);
        }

        /// <summary>
        /// A page's own picture.
        /// </summary>
        public void SetPageBackdropImage(PageInstance page, string path)
        {
            if (page == null)
            {
                SetPageBackdropImage(path);
                return;
            }
            _pageImages[page] = path;
            Show(path);
        }

        public void HidePageBackdropImage(PageInstance page)
        {
            if (page != null && _pageImages.Remove(page))
            {
                Show(_sceneImage);
            }
        }

        private void Show(string path)
        {
            if (GObject == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                GObject.SetActive(false);
                return;
            }
            _texture = new Texture2D(2, 2);
            _texture.LoadImage(File.ReadAllBytes(path));
            Renderer renderer = GObject.GetComponent<Renderer>();
            if (renderer != null)
            {
                renderer.material.mainTexture = _texture;
            }
            GObject.SetActive(true);
            FitInCamera fit = GObject.GetComponent<FitInCamera>();
            if (fit != null)
            {
                fit.FitByWindow();
            }
        }
    }
}
