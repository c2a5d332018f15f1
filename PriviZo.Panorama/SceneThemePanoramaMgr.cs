using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PriviZo.Panorama
{
    /// <summary>
    /// The panoramas of a deck, one a key: a sphere around the panorama's centre showing the picture (an
    /// equirectangular image, twice as wide as high), and the views (camera tracks) its pages look through.
    /// </summary>
    public static class SceneThemePanoramaMgr
    {
        /// <summary>The views of a panorama: the camera turns by this much from one to the next.</summary>
        private static readonly float[] ViewYaws = { 0f, 120f, 240f };
        private const float FieldOfView = 60f;
        /// <summary>The sphere's diameter: the pages stand well inside it.</summary>
        private const float SphereSize = 8000f;
        /// <summary>The page's distance from the camera before the caller sets it from the scene's track.</summary>
        private const float PageDistance = 553f;

        private class PanoramaInfo
        {
            public GameObject Sphere;
            public Texture2D Texture;
            public PanoramaSceneTrackInfo[] TrackInfos;
        }

        private static readonly Dictionary<string, PanoramaInfo> Panoramas = new Dictionary<string, PanoramaInfo>();

        /// <summary>
        /// Raised when LoadTexture ends: success, the key, the texture, and an error code (0 none, 1 the file is no
        /// picture, 2 the picture is not a 2:1 panorama).
        /// </summary>
        public static event Action<bool, string, Texture2D, int> OnLoadTextureComplete;

        public static bool HasPanorama(string key)
        {
            return !string.IsNullOrEmpty(key) && Panoramas.ContainsKey(key);
        }

        /// <summary>Makes the panorama's sphere (hidden until its picture is loaded) and its views.</summary>
        public static void CreatePanorama(string key)
        {
            if (string.IsNullOrEmpty(key) || Panoramas.ContainsKey(key))
            {
                return;
            }
            GameObject sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            sphere.name = "Panorama_" + key;
            sphere.transform.position = Vector3.zero;
            sphere.transform.localScale = Vector3.one * SphereSize;
            sphere.SetActive(false);

            var trackInfos = new PanoramaSceneTrackInfo[ViewYaws.Length];
            for (int i = 0; i < ViewYaws.Length; i++)
            {
                Vector3 angles = new Vector3(0f, ViewYaws[i], 0f);
                trackInfos[i] = new PanoramaSceneTrackInfo
                {
                    CameraPosition = sphere.transform.position,
                    CameraEulerAngles = angles,
                    CameraFieldOfView = FieldOfView,
                    Position = sphere.transform.position + Quaternion.Euler(angles) * new Vector3(0f, 0f, PageDistance),
                    EulerAngles = angles
                };
            }
            Panoramas[key] = new PanoramaInfo { Sphere = sphere, TrackInfos = trackInfos };
        }

        /// <summary>Reads the picture at filePath onto the panorama's sphere and shows it; the result comes through OnLoadTextureComplete.</summary>
        public static void LoadTexture(string filePath, string key)
        {
            PanoramaInfo info;
            if (!Panoramas.TryGetValue(key ?? string.Empty, out info))
            {
                OnLoadTextureComplete?.Invoke(false, key, null, 1);
                return;
            }
            Texture2D texture = new Texture2D(2, 2);
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath) || !texture.LoadImage(File.ReadAllBytes(filePath)))
            {
                OnLoadTextureComplete?.Invoke(false, key, null, 1);
                return;
            }
            if (texture.width != texture.height * 2)
            {
                OnLoadTextureComplete?.Invoke(false, key, texture, 2);
                return;
            }
            texture.name = key;
            info.Texture = texture;
            Material material = new Material(Shader.Find("Unlit/Texture"));
            material.mainTexture = texture;
            info.Sphere.GetComponent<Renderer>().material = material;
            info.Sphere.SetActive(true);
            OnLoadTextureComplete?.Invoke(true, key, texture, 0);
        }

        /// <summary>The panorama's views, or null for a key with no panorama.</summary>
        public static PanoramaSceneTrackInfo[] GetTrackInfos(string key)
        {
            PanoramaInfo info;
            return Panoramas.TryGetValue(key ?? string.Empty, out info) ? info.TrackInfos : null;
        }
    }
}
