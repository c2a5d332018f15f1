/*
 * Singleton that loads foreground objects, shows them in front of a dedicated camera and fades
 * them in and out. GetForeground resolves one cached ForegroundDecoration per id and instantiates
 * or reuses its GameObject under a reference count. It moves the object onto layer 20 and parents
 * it to the foreground camera, which renders only that layer, drawing after the main camera. Show
 * toggles the root either directly or through an FgCameraFade on the main camera. DeleteForeground
 * drops one reference. Init must set the base path before any static path lookup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using Autofac;
using PriviZo.DataProvider.DataConvert;

namespace ForegroundComponent
{
    [Register(Singleton = true)]
    public class ForegroundManager
    {
        public class ForegroundGo
        {
            public int Count;
            public GameObject Go;
        }
        public Camera ForegroundCamera
        {
            get
            {
                // Unity's bool conversion also treats a destroyed camera as missing, so a new
                // camera is built lazily.
                if (!_foregroundCamera)
                {
                    _foregroundCamera = CreateForegroundCamera();
                }
                return _foregroundCamera;
            }
            set { _foregroundCamera = value; }
        }
        private Camera _foregroundCamera;


        Dictionary<string, ForegroundGo> _foreGoDic = new Dictionary<string, ForegroundGo>();
        /// <summary>
        /// 构建一个前景相机
        /// </summary>
        public virtual Camera CreateForegroundCamera()
        {
            if (_foregroundCamera == null)
            {
                _foregroundCamera = CreateForegroundCamera(Camera.main.depth);
            }
            return _foregroundCamera;
        }
        /// <summary>
        /// 构建一个前景相机
        /// </summary>
        public virtual Camera CreateForegroundCamera(float depth)
        {
            var cameraGo = new GameObject("ForegroundCamera");
            var foregroundCamera= cameraGo.AddComponent<Camera>();
            // Drawing one depth step after the main camera, with a transparent black clear, keeps
            // the foreground on top. The mask 1 << 20 limits this camera to the layer that
            // SetGoLayers assigns.
            foregroundCamera.depth = depth + 1;
            foregroundCamera.clearFlags = CameraClearFlags.SolidColor;
            foregroundCamera.cullingMask = 1 << 20;
            foregroundCamera.allowHDR = false;
            foregroundCamera.allowMSAA = false;
            foregroundCamera.backgroundColor = new Color(0, 0, 0, 0);
            return foregroundCamera;
        }

        private static string _foregroundPath;
        public static List<string> TagCases;
        Dictionary<string, ForegroundDecoration> _foreDic = new Dictionary<string, ForegroundDecoration>();

        public void Init(string foregroundPath)
        {
            _foregroundPath = foregroundPath;
        }
        public static string GetForegroundPath(string v)
        {
            // The pieces are joined by plain concatenation with no separator added, so either the
            // base path or v must supply the slash.
            string path = _foregroundPath + v;
            return path;
        }

        public ForegroundDecoration GetForeground(ForegroundDecorationData data, GameObject go, bool showAni = true)
        {
            var curForeground = SetForegroundRoot(data, go);
            // Root is null when the id was never instantiated and go is null, so the first call
            // for an id needs a source object. The root is then placed 10 units ahead of the
            // camera, facing the same way.
            var fgGo = curForeground.Root.transform;
            fgGo.localScale = Vector3.one;
            fgGo.SetParent(ForegroundCamera.transform, true);
            fgGo.localRotation = Quaternion.identity;
            fgGo.localPosition = Vector3.forward * 10;
            return curForeground;

        }
        public ForegroundDecoration SetForegroundRoot(ForegroundDecorationData data, GameObject go)
        {
            var curForeground = GetForegroundDecoration(data);

            if (go != null)
            {
                curForeground.Local = true;
            }

            curForeground.Root = LoadForegroundGameObject(data.id,go);
            return curForeground;
        }


        public ForegroundDecoration GetForegroundDecoration(ForegroundDecorationData data)
        {
            ForegroundDecoration curForeground = null;
            if (data != null)
            {
                // There is one decoration per id. A cached entry keeps the Data it was created
                // with, and null data gives null.
                if (_foreDic.ContainsKey(data.id) && _foreDic[data.id] != null)
                {
                    curForeground = _foreDic[data.id];
                }
                else
                {
                    curForeground = new ForegroundDecoration();
                    curForeground.Data = data;
                    _foreDic.Add(data.id, curForeground);
                }
            }
            return curForeground;
        }

        public GameObject LoadForegroundGameObject(string id, GameObject abGo)
        {

            // Each load of a cached id adds a reference and returns the same instance rather than
            // a new copy.
            if (_foreGoDic.ContainsKey(id))
            {
                _foreGoDic[id].Count++;
                return _foreGoDic[id].Go;
            }
            else if(abGo != null) {
                var go = GameObject.Instantiate<GameObject>(abGo);
                SetGoLayers(go, 20);
                _foreGoDic.Add(id, new ForegroundGo() { Count = 1, Go = go });
                return go;
            }
            return null;
        }
        public void DeleteForeground(string id)
        {
            if (_foreGoDic.ContainsKey(id))
            {
                _foreGoDic[id].Count--;
                // At zero references the object is only deactivated. It stays in the dictionary
                // and is reused by the next load.
                if (_foreGoDic[id].Count <= 0)
                {
                    _foreGoDic[id].Go.SetActive(false);
                }
            }
        }


        private static void SetGoLayers(GameObject go, int layer)
        {
            try
            {
                // With default arguments, GetComponentsInChildren skips inactive objects, so only
                // the active parts of the hierarchy are moved to the layer.
                Transform[] transs = go.GetComponentsInChildren<Transform>();
                for (int i = 0; i < transs.Length; i++)
                {
                    transs[i].gameObject.layer = layer;
                }
            }
            catch (Exception)
            {
                throw;
            }


        }
        public void Show(ForegroundDecoration foreground, bool show, bool fade, UnityAction complete=null)
        {
            if (foreground == null) return;
            if (fade)
            {
                var fader = Camera.main.gameObject.GetComponent<FgCameraFade>();
                if (fader == null)
                {
                    fader = Camera.main.gameObject.AddComponent<FgCameraFade>();
                }
                if (show)
                {
                    foreground.Show(show);
                }
                else
                {
                    // When hiding, the root is deactivated only after the fade finishes. If
                    // another DoFade interrupts the fade, this callback is dropped.
                    complete += () => { foreground.Show(false); };
                }
                fader.DoFade(show, complete);
            }
            else {
                foreground.Show(show);
            }
            
        }

        public void Release()
        {
            FgCameraFade fader = Camera.main.gameObject.GetComponent<FgCameraFade>();
            UnityEngine.Object.Destroy(fader);
        }
    }
}
