/*
 * Shows a web page rendered into a RawImage as a 1080×1920 UI overlay and can show it again after
 * a delay. SetImgActive builds a URL from the configured WebImageID and asks
 * PlayInOrderWebImageManager to create or reuse the browser component. It takes that object's
 * RawImage, moves it to the first sibling slot and toggles its visibility, recording the result in
 * _curActive. Only the first creation runs ShowOnScene, which adds a Canvas, centers a fixed-size
 * RectTransform and schedules a stretched "Frame" child. SetTimeShowImage queues a job that waits
 * 60 seconds and then shows the image.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ND3DPPTCommon;
using _3DPPT_IMAGE;
using EvvoTix.CefHelper;
using CEF;

namespace EvvoTix
{
    public class PlayInOrderImageManager
    {
        private static PlayInOrderImageManager _instance;
        /// <summary>
        /// Stays null until a creation succeeds; whether it is null decides if later calls create
        /// the page or only resize it.
        /// </summary>
        private RawImage _webImage;
        private bool _curActive = false;
        /// <summary>
        /// TaskID names the queue that SetTimeShowImage clears and refills; ShowTime is that job's
        /// delay in seconds.
        /// </summary>
        private const string TaskID = "ShowWebImage";
        private const float ShowTime = 60f;

        public static PlayInOrderImageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PlayInOrderImageManager();
                }
                return _instance;
            }
        }

        public bool CurActive
        {
            get
            {
                return _curActive;
            }
        }

        public GameObject WebGo
        {
            get
            {
                return _webImage != null ? _webImage.gameObject : null;
            }
        }

        private void CreateWebImage(int width, int height, string url, Transform parent)
        {
            if (_webImage == null)
            {
                PlayInOrderWebImageManager.Instance.OpenWebUrl(parent, width, height, url);
                GameObject webObj = PlayInOrderWebImageManager.Instance.WebObj;
                if (webObj != null)
                {
                    // The RawImage comes from the object built by PlayInOrderWebImageManager.
                    _webImage = webObj.GetComponent<RawImage>();
                    // Turning off raycasting lets clicks pass through the web image to the UI
                    // behind it.
                    _webImage.raycastTarget = false;
                }

                // The Canvas, layout and Frame setup happen only on this first-creation path.
                ShowOnScene();
            }
            else
            {
                // With an image already present, the URL is loaded again into the same component.
                PlayInOrderWebImageManager.Instance.OpenWebUrl(parent, width, height, url);
            }
        }

        public void SetImgActive(bool isActive, Transform parent)
        {
            if (_webImage == null)
            {
                // This render size matches the 1080×1920 sizeDelta applied in ShowOnScene.
                int width = 1080;
                int hight = 1920;
                string webID = PackageSettingMgr.Instance.WebImageID;
                string url = string.Format("http://webimage.example/#/?device_code={0}", webID);
                CreateWebImage(width, hight, url, parent);
            }
            else
            {
                // On later calls the URL is not reloaded; only the render size is reset.
                PlayInOrderWebImageManager.Instance.ChangeRenderSize(1080, 1920);
            }
            if (_webImage != null)
            {
                // Runs on every call, so the image is put back in the first slot even if siblings
                // were added since.
                _webImage.transform.SetAsFirstSibling();
                _webImage.gameObject.SetActive(isActive);
                // Set only when the image exists, so a failed creation leaves the previous value
                // in place.
                _curActive = isActive;
            }
        }

        private void Awake()
        {

        }

        private void OnDestroy()
        {
            PlayInOrderWebImageManager.Instance.Release();
        }

        IEnumerator SetTimeShow(float setTime)
        {
            yield return new WaitForSeconds(setTime);
            // The parent matters only when no image exists yet. Here that means parent is null and
            // the object is created at scene root; when WebGo exists, SetImgActive ignores the
            // parent and only resizes.
            Transform parent = null;
            if (WebGo != null)
            {
                parent = WebGo.transform;
            }
            SetImgActive(true, parent);
        }

        public void SetTimeShowImage()
        {
            // Clearing before adding replaces whatever this ID's queue held, so repeated calls
            // restart the wait.
            TaskQueue.GetTaskQueue(TaskID).Clear();
            TaskQueue.GetTaskQueue(TaskID).Add(SetTimeShow(ShowTime));
        }

        private void ShowOnScene()
        {
            if (_webImage != null)
            {
                // The bool cast uses Unity's object check, so a missing or destroyed component
                // counts as absent.
                if (!(bool)_webImage.GetComponent<Canvas>())
                {
                    _webImage.gameObject.AddComponent<Canvas>();
                }

                RectTransform tmTemp = !(bool)_webImage.GetComponent<RectTransform>() ? _webImage.gameObject.AddComponent<RectTransform>() : _webImage.GetComponent<RectTransform>();
                if (tmTemp != null)
                {
                    // Center anchors with a fixed sizeDelta keep the image at 1080×1920 units
                    // instead of stretching with its parent.
                    tmTemp.anchorMin = new Vector2(0.5f, 0.5f);
                    tmTemp.anchorMax = new Vector2(0.5f, 0.5f);
                    tmTemp.anchoredPosition3D = new Vector3(0, 0, 0);
                    tmTemp.sizeDelta = new Vector2(1080, 1920);
                    tmTemp.localEulerAngles = new Vector3(0, 0, 0);
                    tmTemp.localScale = new Vector3(1, 1, 1);
                }
            }
            Task.CreateTask(WaitOneFrameShow(_webImage.transform), true);
        }

        IEnumerator WaitOneFrameShow(Transform parent)
        {
            // Anchors 0–1 with a zero sizeDelta and position make the Frame fill its parent
            // exactly.
            GameObject obj = new GameObject();
            obj.name = "Frame";
            RectTransform trsRect = obj.AddComponent<RectTransform>();
            trsRect.anchorMax = Vector2.one;
            trsRect.anchorMin = Vector2.zero;
            trsRect.pivot = new Vector2(0.5f, 0.5f);
            trsRect.sizeDelta = Vector2.zero;
            trsRect.anchoredPosition = Vector2.zero;
            // Passing false keeps the local layout values just set instead of preserving the world
            // position.
            obj.transform.SetParent(parent, false);
            PhotoFrameCtrl pfControl = new PhotoFrameCtrl(null);
            // The layer is changed only after the frame has finished rendering.
            yield return new WaitForEndOfFrame();
            obj.layer = LayerMask.NameToLayer("Ignore Raycast");
        }
    }
}
