/*
 * Owns the presenter-mode screen effect. This is a singleton that builds an overlay camera
 * rendering only layer 15, a black full-canvas RawImage, and three effect objects instantiated
 * from an asset bundle. The blackout mode toggles the back image and the third effect.
 * SaveScreenEffectImage and SaveBlackScreenImage render that camera to PNG files in the thumbnail
 * cache and report them to PresenterModeApi. InitScreenEffect must run before anything else has an
 * effect, since every method checks for its objects and quietly does nothing when they are
 * missing.
 */
using SylaTec;
using GalroRo;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

namespace EltaTix
{
    public class ScreenEffectControl
    {
        public bool IsScreenEffectDieoutMode
        {
            get { return isScreenEffectDieoutMode; }
            // Besides storing the flag, the setter pushes it to the slide-black button of the
            // presenter window on every assignment, even if the value is unchanged.
            set
            {
                isScreenEffectDieoutMode = value;
                PresenterModeApi.Instance.SetBtnSlideBlackSelect(PresenterViewController.Instance.HDCPresWnd, isScreenEffectDieoutMode);
            }
        }

        public bool IsBlackBackShow
        { get { return isBlackBackShow; } }

        public Action<bool> OnScreenEffectPlayEvent
        {
            get { return onScreenEffectPlayEvent; }
            set { onScreenEffectPlayEvent = value; }
        }

        private bool isScreenEffectDieoutMode = false;

        /// <summary>
        /// Mirrors the last value given to SetBackImgShowState. It stays unchanged while the back
        /// image does not exist.
        /// </summary>
        private bool isBlackBackShow = false;
        private Action<bool> onScreenEffectPlayEvent = null;

        private GameObject effectResourcePfb;
        private GameObject effectPfbFirst;
        private GameObject effectPfbSecond;
        private GameObject effectPfbThird;

        /// <summary>
        /// Unity layer index shared by the camera culling mask, the back image and the effect
        /// children.
        /// </summary>
        private int screenEffectLayer = 15;

        private GameObject cameraObj;
        private GameObject screenBackImgObj;
        private Camera screenEffectCamera;


        private string effectResourcePath = Application.streamingAssetsPath + "/ThirdPlugins/3DPPTEditor/dlgpresenter.ab";

        private static ScreenEffectControl instance = null;
        private static object locker = new object();

        private string blackImgFilePath = string.Empty;

        private ScreenEffectControl() { }
        public static ScreenEffectControl Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ScreenEffectControl();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// The camera is built first and the back image second. Building the back image ends by
        /// hiding it, which already fires OnScreenEffectPlayEvent with true.
        /// </summary>
        public void InitScreenEffect()
        {
            CreateCamera();
            CreateScreenBack();
            CreatePlayEffect();
        }

        /// <summary>
        /// The fields are not nulled, but Unity's overloaded equality treats destroyed objects as
        /// null, so a later InitScreenEffect builds them again.
        /// </summary>
        public void ReleaseScreenEffect()
        {
            if (screenEffectCamera != null)
            {
                GameObject.DestroyImmediate(screenEffectCamera);
            }

            if (screenBackImgObj != null)
            {
                // Hiding before destroying resets isBlackBackShow to false and notifies listeners
                // with true.
                SetBackImgShowState(false);
                GameObject.DestroyImmediate(screenBackImgObj);
            }

            if (effectPfbFirst != null)
            {
                GameObject.DestroyImmediate(effectPfbFirst);
            }

            if (effectPfbSecond != null)
            {
                GameObject.DestroyImmediate(effectPfbSecond);
            }

            if (effectPfbThird != null)
            {
                GameObject.DestroyImmediate(effectPfbThird);
            }

            if (effectResourcePfb != null)
            {
                GameObject.DestroyImmediate(effectResourcePfb);
            }
        }

        //播放屏幕效果
        public void PlayDieOutScreenEffect()
        {
            // Only the third effect child is toggled here and in StopDieOutScreenEffect. The first
            // two stay inactive as created.
            if (effectPfbThird != null)
            {
                effectPfbThird.SetActive(true);
            }
        }

        //关闭屏幕效果
        public void StopDieOutScreenEffect()
        {
            if (effectPfbThird != null)
            {
                effectPfbThird.gameObject.SetActive(false);
            }
        }

        public void SetBackImgShowState(bool isShow)
        {
            if (screenBackImgObj != null)
            {
                isBlackBackShow = isShow;

                screenBackImgObj.gameObject.SetActive(isShow);
                if (onScreenEffectPlayEvent != null)
                {
                    // Listeners receive the inverse of the visibility, so showing the black back
                    // reports false.
                    onScreenEffectPlayEvent.Invoke(!isShow);
                }
            }
        }

        public void SetCameraShowState(bool isShow)
        {
            if (screenEffectCamera != null)
            {
                screenEffectCamera.gameObject.SetActive(isShow);
            }
        }

        /// <summary>
        /// 保存播放屏幕效果的截图
        /// </summary>
        public void SaveScreenEffectImage(bool isStop = false)
        {
            // Names the cached image after the current page. For example, page 3 gives image3.png.
            // Any existing file with that name is deleted before a new one is written.
            int curPageIndex = PageViewShowControl.Instance.CurPageIndex;
            string imageName = "image" + curPageIndex.ToString() + ".png";

            //直接保存缓存页的
            string imgFilePath = Path.Combine(PageViewShowControl.Instance.ThumbCacheFolderPath, string.Format("{0}", imageName));
            if (File.Exists(imgFilePath))
            {
                File.Delete(imgFilePath);
            }

            // The stop image is named after the page PlaySwitch returns plus one. For example, a
            // result of 4 gives image5.png.
            int nextPageNum = PlaySwitch.Instance.GetNextShowPage(FileManager.Instance.CurrentFile.CurrentPageIndex, FileManager.Instance.CurrentFile) + 1;
            string stopImageName = "image" + nextPageNum.ToString() + ".png";

            var currentPage = FileManager.Instance.CurrentFile?.CurrentPage;
            //当前页已播放的动作个数
            int playedCompledActionNum = PlayActionControl.Instance.GetPlayedCompletedActionNum(currentPage);
            //当前页的动作个数
            int pageActionNum = PlayActionControl.Instance.GetPageActionNums(currentPage);

            // When the current page index equals the page count, the stop image becomes
            // imageTail.png instead.
            if (curPageIndex == FileManager.Instance.CurrentFile?.PageCount)
            {
                stopImageName = "imageTail.png";
            }
            string imgStopFilePath = Path.Combine(PageViewShowControl.Instance.ThumbCacheFolderPath, string.Format("{0}", stopImageName));
            // On the tail page, no stop image path is sent and both action counts are reported as
            // zero.
            if (PlayControl.Instance.IsTailPage)
            {
                imgStopFilePath = string.Empty;

                playedCompledActionNum = 0;
                pageActionNum = 0;
            }

            // In stop mode, the stored black screen image is reported when it exists. Otherwise
            // the event is logged and imgFilePath keeps the current-page path.
            if (isStop)
            {
                if (File.Exists(blackImgFilePath))
                {
                    imgFilePath = blackImgFilePath;
                }
                else
                {
                    LogHelper.Log("Func:SaveScreenEffectImage Info: local blackImg file is not exist ! blackImgFilePath:" + blackImgFilePath);
                }
            }
            else
            {
                //直接将当前的截图保存成图片，在播放动作时，在将此图片加载到Texture中，若要减少截图的percent，还要考虑到，加载占用时间，可能性能会降低
                //若不保存，在快速播放时，需要截图，截图的同时，动作又会出现残缺现象
                Texture2D imgTex = SnapshotScreenEffectImmediately();
                if (imgTex != null)
                {
                    string dummy = string.Empty;
                    // The saved name matches imageName, the same name used to build imgFilePath
                    // above in the same cache folder.
                    PageViewShowControl.Instance.SaveCacheImage(imgTex, ref dummy, imageName);
                }
                else
                {
                    LogHelper.Log("Func:SaveScreenEffectImage Info: imgTex is null!");
                }
            }

            LogHelper.Log(" SaveScreenEffectImage curPageIndex:" + curPageIndex + ";playedActionNum:" + playedCompledActionNum + ";pageActionNum:" + pageActionNum);
            PresenterModeApi.Instance.SetPresenterThumbnail(PresenterViewController.Instance.HDCPresWnd, curPageIndex,
                playedCompledActionNum, pageActionNum, imgFilePath, imgStopFilePath, isStop);
        }

        //保存一张黑屏图片
        public bool SaveBlackScreenImage()
        {
            bool isSucc = false;

            string imageName = "BlackScreenImg.png";

            // A snapshot is taken only when no black image path is stored or the file is gone. If
            // the file already exists, the method returns false. Because the path is set before
            // the save, a failed save leaves the file missing and the next call tries again.
            if (string.IsNullOrEmpty(blackImgFilePath) || !File.Exists(blackImgFilePath))
            {
                //直接保存缓存页的
                blackImgFilePath = Path.Combine(PageViewShowControl.Instance.ThumbCacheFolderPath, string.Format("{0}", imageName));

                Texture2D imgTex = SnapshotScreenEffectImmediately();
                if (imgTex != null)
                {
                    string dummy = string.Empty;
                    isSucc = PageViewShowControl.Instance.SaveCacheImage(imgTex, ref dummy, imageName);
                }
                else
                {
                    LogHelper.Log("Func:SaveBlackScreenImage Info: imgTex is null!");
                }
            }

            return isSucc;
        }

        private Camera CreateCamera()
        {
            // An existing camera is kept as it is. In both cases the method ends with the camera's
            // object inactive.
            if (screenEffectCamera == null)
            {
                //先设置编辑摄像头的层级为2，用于播放时的层级为2，因为截图和平板接口动作需要到第15层级，会出现崩溃现象
                BasicOperation.CameraManager.Instance.GizmoCam.depth = 2;
                cameraObj = new GameObject("screenEffectCamera");
                screenEffectCamera = cameraObj.AddComponent<Camera>();

                screenEffectCamera.transform.localPosition = new Vector3(0, 0, -10f);
                screenEffectCamera.transform.localEulerAngles = Vector3.zero;
                screenEffectCamera.transform.localScale = Vector3.one;
                // Depth 100 draws after the gizmo camera set to depth 2 above. Clearing only depth
                // overlays layer 15 on top of what earlier cameras drew.
                screenEffectCamera.depth = 100;
                // 1 << 15 is 32768, a mask that selects layer 15 alone.
                screenEffectCamera.cullingMask = (1 << screenEffectLayer);
                screenEffectCamera.clearFlags = CameraClearFlags.Depth;
                screenEffectCamera.orthographic = false;

                Camera mainCamera = SylaTec.CameraManager.MainCamera;
                // Field of view and near clip are copied from the main camera so overlay objects
                // line up with the scene. The far clip is fixed at 200 instead.
                screenEffectCamera.fieldOfView = mainCamera.fieldOfView;
                screenEffectCamera.nearClipPlane = mainCamera.nearClipPlane;
                screenEffectCamera.farClipPlane = 200f;
                screenEffectCamera.allowHDR = false;
                screenEffectCamera.allowMSAA = false;

                screenEffectCamera.rect = new Rect(0, 0, 1, 1);
                screenEffectCamera.gameObject.SetActive(true);
            }
            screenEffectCamera.gameObject.SetActive(false);
            return screenEffectCamera;
        }

        private void CreateScreenBack()
        {
            if (screenBackImgObj == null)
            {
                screenBackImgObj = DefaultControls.CreateRawImage(new DefaultControls.Resources());
                CanvasGroup can = screenBackImgObj.AddComponent<CanvasGroup>();

                can.alpha = 1;

                screenBackImgObj.name = "screenEffectImg";
                // The image is parented under the GameObject that GameObject.Find returns for the
                // name "Canvas", centred, and tinted pure black.
                screenBackImgObj.transform.SetParent(GameObject.Find("Canvas").transform);
                RectTransform rectTransform = screenBackImgObj.transform.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    rectTransform.localPosition = Vector2.zero;
                    rectTransform.sizeDelta = new Vector2(Screen.width, Screen.width);
                    rectTransform.gameObject.layer = screenEffectLayer;
                }

                RawImage tempRawImg = screenBackImgObj.transform.GetComponent<RawImage>();
                if (tempRawImg != null)
                {
                    tempRawImg.color = new Color(0, 0, 0);
                }
            }
            SetBackImgShowState(false);
        }

        private void CreatePlayEffect()
        {
            UnityEngine.GameObject testEffectPrefab = null;
            // The prefab is loaded on every call, but it is instantiated only when no instance
            // exists yet.
            testEffectPrefab = this.LoadAsset<UnityEngine.GameObject>("xipin");
            if (testEffectPrefab != null)
            {
                if (effectResourcePfb == null)
                {
                    effectResourcePfb = UnityEngine.Object.Instantiate(testEffectPrefab) as UnityEngine.GameObject;

                    if (effectResourcePfb != null)
                    {
                        effectResourcePfb.transform.localScale = UnityEngine.Vector3.one;
                        effectResourcePfb.transform.localRotation = Quaternion.identity;
                        effectResourcePfb.name = "effectResourcePfb";
                        effectResourcePfb.layer = screenEffectLayer;

                        // Each of the three named children gets its render layer set and starts
                        // inactive. A child that cannot be found leaves its field null, and the
                        // Play and Stop methods skip a null field.
                        effectPfbFirst = effectResourcePfb.transform.Find("VFX_screen_zhuanchang_Lx_001")?.gameObject;
                        if (effectPfbFirst != null)
                        {
                            SetEffectChildLayer(effectPfbFirst.transform);
                            effectPfbFirst.SetActive(false);
                        }

                        effectPfbSecond = effectResourcePfb.transform.Find("VFX_screen_zhuanchang_Lx_002")?.gameObject;
                        if (effectPfbSecond != null)
                        {
                            SetEffectChildLayer(effectPfbSecond.transform);
                            effectPfbSecond.SetActive(false);
                        }

                        effectPfbThird = effectResourcePfb.transform.Find("VFX_screen_zhuanchang_Lx_003")?.gameObject;
                        if (effectPfbThird != null)
                        {
                            SetEffectChildLayer(effectPfbThird.transform);
                            effectPfbThird.SetActive(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unity layers are not inherited, so each of the four named children is set explicitly for
        /// the camera's culling mask to include it.
        /// </summary>
        private void SetEffectChildLayer(Transform trans)
        {
            if (trans != null)
            {
                Transform zhaoyuan = trans.Find("zhao_yuan_001");
                zhaoyuan.gameObject.layer = screenEffectLayer;

                Transform ring1 = trans.Find("ring_01");
                ring1.gameObject.layer = screenEffectLayer;

                Transform ring2 = trans.Find("ring_02");
                ring2.gameObject.layer = screenEffectLayer;

                Transform huan = trans.Find("huan_004");
                huan.gameObject.layer = screenEffectLayer;
            }
        }


        private T LoadAsset<T>(string prefabName) where T : UnityEngine.Object
        {
            T t = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<T>(effectResourcePath, prefabName);
            return t;
        }

        /// <summary>
        /// 特殊截图
        /// 此接口不需要等待，主要用于动作或者其他需要实时图片时
        /// </summary>
        private Texture2D SnapshotScreenEffectImmediately()
        {
            Texture2D target = null;

            int width = 0, height = 0;
            // CalcSnapShotSize fills in the output width and height through the ref parameters.
            SylaTec.SnapshotHandler.CalcSnapShotSize(ref width, ref height);

            Camera cameraSnap = screenEffectCamera;

            if (cameraSnap != null)
            {
                // The camera renders once into a temporary render texture with a 24-bit depth
                // buffer. ReadPixels then copies from the active render texture into an RGB24
                // texture without mipmaps.
                RenderTexture rt = new RenderTexture(width, height, 24);
                cameraSnap.targetTexture = rt;
                cameraSnap.pixelRect = new Rect(0, 0, width, height);

                cameraSnap.Render();

                RenderTexture.active = rt;
                target = new Texture2D(width, height, TextureFormat.RGB24, false);
                target.ReadPixels(new Rect(0, 0, width, height), 0, 0);

                // The texture is compressed in high-quality mode before Apply uploads it.
                target.Compress(true);
                target.Apply();
                // The active render texture and the camera target are reset before the temporary
                // texture is released and destroyed, so later rendering goes back to the screen.
                RenderTexture.active = null;
                cameraSnap.targetTexture = null;
                rt.Release();
                UnityEngine.Object.Destroy(rt);
            }

            else
            {
                // With no camera, the method logs and returns null. Both callers check for null
                // before saving.
                LogHelper.Log("Func:SnapshotScreenEffectImmediately cameraSnap is null!");
            }
            return target;
        }
    }
}
