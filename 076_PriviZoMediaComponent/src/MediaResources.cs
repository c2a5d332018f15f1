/*
 * Lazily loads and caches the shared media prefabs and objects from asset bundles, and exposes
 * each one through a static property. Each getter loads the bundle at
 * EnvironmentConfig.ABBundlePath through AssetBundleLoader.Instance only while its cached field is
 * null. It then pulls one named object out of that bundle and keeps it for later calls. Video
 * style prefabs come instead from EnvironmentConfig.ABStyleModelPath and are cached per name in a
 * dictionary. Some getters also configure what they load: the full-screen canvas is renamed and
 * set to world-space rendering on the main camera, and the media camera is limited to the UI
 * layer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.MediaComponent
{
    public class MediaResources
    { 
        private const string ABBundleName = "3dppt_media.ab";

        /// <summary>
        /// Cached result of AUDIO_PLAYER; Unity's == null is also true for a destroyed object, so
        /// destroying the cached instance makes the next get load it again, and the same holds for
        /// every cached field below.
        /// </summary>
        private static GameObject audio_player;
        public static GameObject AUDIO_PLAYER
        {
            get
            {
                if (audio_player == null)
                {
                    string path = EnvironmentConfig.ABBundlePath;
                    AssetBundle ab = AssetBundleLoader.Instance.LoadAssetBundle(path);
                    audio_player = AssetBundleLoader.Instance.LoadGObjFromAB(ab,"AudioPlayer");
                }

                return audio_player;
            }
        }

        private static GameObject audio_prefab;
        public static GameObject AUDIO_PREFAB
        {
            get
            {
                if (audio_prefab == null)
                {
                    string path = EnvironmentConfig.ABBundlePath;
                    AssetBundle ab = AssetBundleLoader.Instance.LoadAssetBundle(path);
                    audio_prefab = AssetBundleLoader.Instance.LoadGObjFromAB(ab, "ItemAudio");
                }

                return audio_prefab;
            }
        }

        private static GameObject audioControlPanel;
        public static GameObject AUDIO_CONTROLPANEL
        {
            get
            {
                if (audioControlPanel == null)
                {
                    string path = EnvironmentConfig.ABBundlePath;
                    AssetBundle ab = AssetBundleLoader.Instance.LoadAssetBundle(path);
                    audioControlPanel = AssetBundleLoader.Instance.LoadGObjFromAB(ab, "AudioControlPanel");
                }
                return audioControlPanel;
            }
        }
        
        private static GameObject mediaControlUI;
        public static GameObject MEDIACONTROLUI
        {
            get
            {
                if (mediaControlUI == null)
                {
                    string path = EnvironmentConfig.ABBundlePath;
                    AssetBundle ab = AssetBundleLoader.Instance.LoadAssetBundle(path);
                    mediaControlUI = AssetBundleLoader.Instance.LoadGObjFromAB(ab, "MediaPlayerObj");
                }
                return mediaControlUI;
            }
        }

        /// <summary>
        /// Cache keyed by asset name; entries stay for the rest of the run because nothing in this
        /// class removes them.
        /// </summary>
        private static Dictionary<string, GameObject> videoStyleDic = new Dictionary<string, GameObject>();
        /// <summary>
        /// 获取不同视频播放样式预制
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static GameObject GetVideoStyleObj(string name)
        {
            GameObject resObj = null;
            // A name seen before returns its stored entry even when that entry is null, so a
            // failed load is not attempted again; a null name makes TryGetValue throw
            // ArgumentNullException.
            if (!videoStyleDic.TryGetValue(name, out resObj))
            {
                AssetBundle ab = AssetBundleLoader.Instance.LoadAssetBundle(EnvironmentConfig.ABStyleModelPath);
                resObj = AssetBundleLoader.Instance.LoadGObjFromAB(ab, name);
                // Add is reached only when the key is absent, so it never meets a duplicate key.
                videoStyleDic.Add(name, resObj);
            }
            return resObj;
        }

        private static GameObject mediaControlPanelUI;
        public static GameObject MEDIACONTROLPANELUI
        {
            get
            {
                if (mediaControlPanelUI == null)
                {
                    string path = EnvironmentConfig.ABBundlePath;
                    AssetBundle ab = AssetBundleLoader.Instance.LoadAssetBundle(path);
                    mediaControlPanelUI = AssetBundleLoader.Instance.LoadGObjFromAB(ab, "MediaPlayerCtrlPanel_UI");
                }
                return mediaControlPanelUI;
            }
        }

        private static GameObject _fullScreenCanvas;
        public static GameObject FullScreenCanvas
        {
            get
            {
                if (_fullScreenCanvas == null)
                {
                    string path = EnvironmentConfig.ABBundlePath;
                    AssetBundle ab = AssetBundleLoader.Instance.LoadAssetBundle(path);
                    _fullScreenCanvas = AssetBundleLoader.Instance.LoadGObjFromAB(ab, "FullScreenCanvas", true);
                    // This setup runs only on the call that loads the object; later calls return
                    // it as it was left.
                    if (_fullScreenCanvas != null)
                    {
                        _fullScreenCanvas.name = "FullScreenCanvas";
                        Canvas canvas = _fullScreenCanvas.GetComponent<Canvas>();
                        if (canvas != null)
                        {
                            canvas.renderMode = RenderMode.WorldSpace;
                            // Binds the canvas to whichever camera is tagged MainCamera at load
                            // time; if the main camera changes later, the canvas keeps the one
                            // assigned here.
                            canvas.worldCamera = Camera.main;
                            // Places the plane just beyond the main camera's near clip plane, so a
                            // near plane of 0.3 gives 0.31; SetFullScreenCanvasPlaneDistance can
                            // overwrite this value later.
                            canvas.planeDistance = Camera.main.nearClipPlane + 0.01f;
                        }
                    }
                       
                }
                return _fullScreenCanvas;
            }
        }

        private static GameObject _uiFollow;
        public static GameObject UIFollow
        {
            get
            {
                if (_uiFollow == null)
                {
                    string path = EnvironmentConfig.ABBundlePath;
                    AssetBundle ab = AssetBundleLoader.Instance.LoadAssetBundle(path);
                    _uiFollow = AssetBundleLoader.Instance.LoadGObjFromAB(ab, "UIFollow", true);
                }
                return _uiFollow;
            }
        }

        private static Camera _mediaCamera;
        public static Camera MediaCamera
        {
            get
            {
                if(_mediaCamera == null)
                {
                    string path = EnvironmentConfig.ABBundlePath;
                    AssetBundle ab = AssetBundleLoader.Instance.LoadAssetBundle(path);
                    _mediaCamera = AssetBundleLoader.Instance.LoadGObjFromAB(ab, "CamMedia",true).GetComponent<Camera>();
                    // The mask has only the UI layer's bit set, so this camera draws nothing but
                    // UI-layer objects; depth 0 sets its order among the cameras.
                    _mediaCamera.cullingMask = 1 << LayerMask.NameToLayer("UI");
                    _mediaCamera.depth = 0f;
                }
                return _mediaCamera;
            }
        }

        /// <summary>
        /// Reading FullScreenCanvas loads and configures the canvas first if needed, so this call
        /// can trigger the bundle load; the distance is applied only when a Canvas component is
        /// present.
        /// </summary>
        public static void SetFullScreenCanvasPlaneDistance(float distance)
        {
            if (FullScreenCanvas != null)
            {
                Canvas canvas = FullScreenCanvas.GetComponent<Canvas>();
                if (canvas != null)
                {
                    canvas.planeDistance = distance;
                }
            }
        }
    }
}
