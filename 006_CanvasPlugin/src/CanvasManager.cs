/*
 * Lazily created singleton that sets up two cameras. The view-area camera is passed in or
 * instantiated from an asset bundle, and gets a ViewCanvasComp. The work-area camera is
 * instantiated from the same bundle and gets a BackgroundColorComp. Initialize must run first; the
 * other methods act on the cached camera and component and do nothing while those are null. The
 * remaining methods reshape the view camera's normalized viewport rect and write matching scale,
 * offset and pixel-rect values into the ViewCanvasComp.
 */
using Newtonsoft.Json.Linq;

using ResManagerPlugin;

using System;
using System.Collections;
using System.IO;
using System.Text;

using UnityEngine;

namespace CanvasPlugin
{
    public class CanvasManager
    {
        #region public properties

        public static CanvasManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CanvasManager();
                }
                return _instance;
            }
        }

        public Camera ViewAreaCam
        {
            get
            {
                return _viewAreaCam;
            }
        }

        public Camera WorkAreaCam
        {
            get
            {
                return _workAreaCam;
            }
        }

        public ViewCanvasComp ViewCanvasComp
        {
            get
            {
                return _viewCanvasComp;
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Reports through callback with code 0 and the view object, then code 1 and the work
        /// object. The callback fires only when a load succeeds with state 1 and a GameObject. If
        /// viewAreaCam is given, code 0 fires synchronously before the work load starts. If it is
        /// null, both are asynchronous and their order depends on ResManager.
        /// </summary>
        public void Initialize(Camera viewAreaCam, string roamingPath = "", Action<int, string, GameObject> callback = null)
        {
            LoadCacheConfig(roamingPath, _cacheCanvasConfig);

            string tmpWorkAreaKey = "WorkAreaCam";
            string tmpABPath = Application.streamingAssetsPath + "/ThirdPlugins/Canvas/";
            string tmpABName = "canvasplugin.assetbundle";

            if (viewAreaCam == null)
            {
                ResManager.AsyncLoadAssetByKey<GameObject>("ViewAreaCam", tmpABPath, tmpABName, (int state, ResUnit unit) =>
                {
                    if ((state == 1) && (unit != null) && (unit.ResObj != null) && (unit.ResObj is GameObject))
                    {
                        GameObject tmpGameObj = GameObject.Instantiate<GameObject>(unit.ResObj as GameObject);
                        if (tmpGameObj != null)
                        {
                            _viewAreaCam = tmpGameObj.GetComponent<Camera>();
                            _viewCanvasComp = tmpGameObj.AddComponent<ViewCanvasComp>();
                        }
                        if (callback != null)
                        {
                            callback(0, string.Empty, tmpGameObj);
                        }
                    }
                });
            }
            else
            {
                var tmpGameObj = viewAreaCam.gameObject;
                _viewAreaCam = tmpGameObj.GetComponent<Camera>();
                // AddComponent runs on every call, so calling Initialize twice on the same camera
                // adds a second ViewCanvasComp, and the manager keeps the newest one.
                _viewCanvasComp = tmpGameObj.AddComponent<ViewCanvasComp>();
                if (callback != null)
                {
                    callback(0, string.Empty, tmpGameObj);
                }
            }
            ResManager.AsyncLoadAssetByKey<GameObject>(tmpWorkAreaKey, tmpABPath, tmpABName, (int state, ResUnit unit) =>
            {
                if ((state == 1) && (unit != null) && (unit.ResObj != null) && (unit.ResObj is GameObject))
                {
                    GameObject tmpGameObj = GameObject.Instantiate<GameObject>(unit.ResObj as GameObject);
                    if (tmpGameObj != null)
                    {
                        // The work-area camera receives the background pass, so its output is
                        // replaced by the background texture once that component's Start has run.
                        tmpGameObj.AddComponent<BackgroundColorComp>();
                        _workAreaCam = tmpGameObj.GetComponent<Camera>();
                    }
                    if (callback != null)
                    {
                        callback(1, string.Empty, tmpGameObj);
                    }
                }
            });
        }

        /// <summary>
        /// Reads a JSON object with PosX, PosY, Width and Height and returns a Rect spanning PosX
        /// to PosX+Width and PosY to PosY+Height. A missing file, empty text or unparsable JSON is
        /// logged and yields a zero Rect. An absent key keeps -1. A key that is present but not a
        /// number becomes 0, because float.TryParse writes 0 on failure. For example,
        /// {"PosX":10,"Width":"a"} gives xMin 10 and xMax 10.
        /// </summary>
        private Rect LoadCacheConfig(string configPath, string configName)
        {
            Rect tmpResultRect = new Rect();

            string tmpPath = configPath + "/" + configName;
            if (!File.Exists(tmpPath))
            {
                Debug.LogError($" ## Uni Output ## cls:CanvasManager func:LoadCacheConfig info: Config File not found ! ");
                return tmpResultRect;
            }

            byte[] tmpByteDatas = File.ReadAllBytes(tmpPath);
            if (tmpByteDatas != null)
            {
                String tmpJsonStr = Encoding.UTF8.GetString(tmpByteDatas);
                if (!string.IsNullOrEmpty(tmpJsonStr))
                {
                    // JObject.Parse throws on malformed JSON; that case is logged as a failed conversion.
                    JObject tmpJObj = null;
                    try
                    {
                        tmpJObj = JObject.Parse(tmpJsonStr);
                    }
                    catch (Newtonsoft.Json.JsonReaderException)
                    {
                        tmpJObj = null;
                    }
                    if (tmpJObj != null)
                    {
                        float tmpPosX = -1;
                        float tmpPosY = -1;
                        float tmpWidth = -1;
                        float tmpHeight = -1;

                        JToken tmpToken = null;
                        if (tmpJObj.TryGetValue("PosX", out tmpToken))
                        {
                            float.TryParse(tmpToken.ToString(), out tmpPosX);
                        }
                        if (tmpJObj.TryGetValue("PosY", out tmpToken))
                        {
                            float.TryParse(tmpToken.ToString(), out tmpPosY);
                        }
                        if (tmpJObj.TryGetValue("Width", out tmpToken))
                        {
                            float.TryParse(tmpToken.ToString(), out tmpWidth);
                        }
                        if (tmpJObj.TryGetValue("Height", out tmpToken))
                        {
                            float.TryParse(tmpToken.ToString(), out tmpHeight);
                        }

                        // Setting min then max on a fresh Rect leaves its width and height equal
                        // to the parsed Width and Height.
                        tmpResultRect = new Rect();
                        tmpResultRect.xMin = tmpPosX;
                        tmpResultRect.yMin = tmpPosY;
                        tmpResultRect.xMax = tmpPosX + tmpWidth;
                        tmpResultRect.yMax = tmpPosY + tmpHeight;
                    }
                    else
                    {
                        Debug.LogError($" ## Uni Output ## cls:CanvasManager func:LoadCacheConfig info: Convert Json Failed ! ");
                    }
                }
                else
                {
                    Debug.LogError($" ## Uni Output ## cls:CanvasManager func:LoadCacheConfig info: Read File Empty ! ");
                }
            }
            else
            {
                Debug.LogError($" ## Uni Output ## cls:CanvasManager func:LoadCacheConfig info: file data is null  ");
            }

            return tmpResultRect;
        }

        /// <summary>
        /// The component's scale and offset are reset before it is destroyed. Destroy takes effect
        /// at the end of the frame, and _viewCanvasComp is not cleared here.
        /// </summary>
        public void Release()
        {
            if (_viewCanvasComp != null)
            {
                _viewCanvasComp.Release();
                GameObject.Destroy(_viewCanvasComp);
            }
        }

        /// <summary>
        /// Moves the view viewport by a pixel delta turned into screen fractions; x = 192 on a
        /// 1920-pixel screen gives 0.1. The branch is chosen from the rect before the move. If the
        /// left edge is at or below 0 and the right edge fits, width grows by the fraction and the
        /// canvas offset and scale shift by it. If the right edge is already past 1, only the
        /// canvas X scale shrinks.
        /// </summary>
        public void ClampMove(float x = 0, float y = 0)
        {
            if (_viewAreaCam != null)
            {
                Rect tmp = _viewAreaCam.rect;
                float xRatio = x / Screen.width;
                float yRatio = y / Screen.height;
                tmp.x += xRatio;
                tmp.y += yRatio;
                //伸右侧判断
                if ((_viewAreaCam.rect.x <= 0.0f) && (_viewAreaCam.rect.x + tmp.width <= 1.0f))
                {
                    if (_viewCanvasComp != null)
                    {
                        _viewCanvasComp.CanvasOffsetX -= xRatio;
                        _viewCanvasComp.CanvasScaleX += xRatio;
                    }
                    tmp.width += xRatio;
                    Debug.Log($" 11111111111111111111111111111111111111111111111111111111 ");
                }
                //缩左侧判断
                else if (_viewAreaCam.rect.x + tmp.width > 1.0f)
                {
                    if (_viewCanvasComp != null)
                    {
                        _viewCanvasComp.CanvasScaleX -= xRatio;
                    }
                    Debug.Log($" 333333333333333333333333333333333333333333333333333333333 ");
                }
                else
                {
                    Debug.Log($" 22222222222222222222222222222222222222222222222222222222 ");
                }

                // The rect is written back in every branch, so x and y move by the delta even when
                // the width is left unchanged.
                _viewAreaCam.rect = tmp;
            }
        }

        public void MoveOffsetX(float val)
        {
            if (_viewCanvasComp != null)
            {
                // Sets an absolute offset, whereas ClampMove adjusts the offset by a delta.
                _viewCanvasComp.CanvasOffsetX = val;
            }
        }

        /// <summary>
        /// The width is a fraction of the screen, because Camera.rect is a normalized viewport, not
        /// pixels.
        /// </summary>
        public void SetRectWidth(float with)
        {
            if (_viewAreaCam != null)
            {
                Rect tmp = _viewAreaCam.rect;
                tmp.width = with;
                _viewAreaCam.rect = tmp;
            }
        }

        /// <summary>
        /// Non-positive sizes are rejected before anything is scheduled, which keeps the divisions
        /// by width and height in SetViewRectAction away from zero. The work runs as a coroutine
        /// through ND3DPPTCommon.Task, so the callback fires later.
        /// </summary>
        public void SetRect(float left, float top, float width, float height, Action callback = null)
        {
            if ((width <= 0) || (height <= 0))
                return;

            ND3DPPTCommon.Task.CreateTask(SetViewRectAction(left, top, width, height, callback), true);
        }

        /// <summary>
        /// Scales the viewport about its centre relative to the previous call. The change is
        /// _lastScaleRatio minus scaleRatio, and x and y move by half the added size. For example,
        /// going from the initial 1 to 0.5 gives a change of 0.5, so a rect of 0,0,1,1 becomes
        /// -0.25,-0.25,1.5,1.5. Zero is rejected, and the ratio is remembered only when the camera
        /// exists.
        /// </summary>
        public void Extend(float scaleRatio)
        {
            if (scaleRatio == 0)
            {
                return;
            }
            if (_viewAreaCam != null)
            {
                float tmpRatio = _lastScaleRatio - scaleRatio;
                float tmpX = _viewAreaCam.rect.x - _viewAreaCam.rect.width * 0.5f * tmpRatio;
                float tmpY = _viewAreaCam.rect.y - _viewAreaCam.rect.height * 0.5f * tmpRatio;
                float tmpWidth = _viewAreaCam.rect.width + (_viewAreaCam.rect.width * tmpRatio);
                float tmpHeight = _viewAreaCam.rect.height + (_viewAreaCam.rect.height * tmpRatio);
                Rect tmpRect = _viewAreaCam.rect;
                tmpRect.x = tmpX;
                tmpRect.y = tmpY;
                tmpRect.width = tmpWidth;
                tmpRect.height = tmpHeight;
                _viewAreaCam.rect = tmpRect;
                _lastScaleRatio = scaleRatio;
            }
        }

        /// <summary>
        /// Applies one uniform scale to both axes and leaves the offsets untouched.
        /// </summary>
        public void ScaleCanvas(float scale)
        {
            if (_viewCanvasComp != null)
            {
                _viewCanvasComp.CanvasScaleX = scale;
                _viewCanvasComp.CanvasScaleY = scale;
            }
        }

        /// <summary>
        /// Waits frame by frame until Initialize has set the view camera. It then stores the
        /// top-left based pixel rect on the ViewCanvasComp for the cursor-mapping methods. When
        /// that rect lies fully on screen, it also derives the canvas scale and offset from it.
        /// </summary>
        private IEnumerator SetViewRectAction(float left, float top, float width, float height, Action callback = null)
        {
            while (_viewAreaCam == null)
            {
                yield return null;
            }

            if (_viewCanvasComp != null)
            {
                _viewCanvasComp.CurrentPosX = left;
                _viewCanvasComp.CurrentPosY = top;
                _viewCanvasComp.CurrentScreenWidth = width;
                _viewCanvasComp.CurrentScreenHeight = height;
            }

            float tmpScreenWidth = Screen.width;
            float tmpScreenHeight = Screen.height;
            Rect tmpScreen = new Rect();
            tmpScreen.x = 0;
            tmpScreen.y = 0;
            tmpScreen.width = tmpScreenWidth;
            tmpScreen.height = tmpScreenHeight;
            Rect tmpViewAreaInParent = new Rect();
            tmpViewAreaInParent.x = left;
            tmpViewAreaInParent.y = top;
            tmpViewAreaInParent.width = width;
            tmpViewAreaInParent.height = height;
            var tmpViewX = tmpViewAreaInParent.x;
            var tmpViewY = tmpViewAreaInParent.y;
            var tmpViewRight = tmpViewAreaInParent.x + tmpViewAreaInParent.width;
            var tmpViewTop = tmpViewAreaInParent.y + tmpViewAreaInParent.height;
            // A region that crosses any screen edge skips this block and leaves scale and offset
            // at their previous values; the callback still runs.
            if ((tmpViewX >= tmpScreen.x) && (tmpViewY >= tmpScreen.y) &&
    (tmpViewRight <= (tmpScreen.x + tmpScreen.width)) && (tmpViewTop <= (tmpScreen.y + tmpScreen.height)))
            {
                // Worked example on a 1920x1080 screen with left 480, top 270, width 960, height
                // 540. ScaleX = 2 and OffsetX = -480/1920*2 = -0.5. ScaleY = 2, tmpTemp = 0.25,
                // and OffsetY = -2+1+0.5 = -0.5.
                _viewCanvasComp.CanvasScaleX = tmpScreen.width / tmpViewAreaInParent.width;
                _viewCanvasComp.CanvasOffsetX = -tmpViewAreaInParent.x / (tmpScreen.x + tmpScreen.width) * _viewCanvasComp.CanvasScaleX;
                _viewCanvasComp.CanvasScaleY = tmpScreen.height / tmpViewAreaInParent.height;
                var tmpTemp = tmpViewAreaInParent.y / (tmpScreen.y + tmpScreen.height);
                _viewCanvasComp.CanvasOffsetY =
                  -_viewCanvasComp.CanvasScaleY + 1 + tmpTemp * _viewCanvasComp.CanvasScaleY;
            }
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Gives destCam a ViewCanvasComp, reusing one if present, that holds srcCam's scale and
        /// offsets, with MainCanvasCam set to destCam. Returns null when either camera is null or
        /// srcCam has no component; in that case destCam may still have received a fresh component.
        /// The pixel rect used for cursor mapping is not copied.
        /// </summary>
        public ViewCanvasComp CopyComp(Camera srcCam, Camera destCam)
        {
            ViewCanvasComp tmpResultComp = null;
            if (srcCam == null || destCam == null)
            {
                return tmpResultComp;
            }

            ViewCanvasComp tmpSrcComp = srcCam.gameObject.GetComponent<ViewCanvasComp>();
            ViewCanvasComp tmpDestComp = destCam.gameObject.GetComponent<ViewCanvasComp>();

            if (tmpDestComp == null)
            {
                tmpDestComp = destCam.gameObject.AddComponent<ViewCanvasComp>();
            }
            if (tmpDestComp != null && tmpSrcComp != null)
            {
                tmpDestComp.MainCanvasCam = destCam;
                tmpDestComp.CanvasOffsetX = tmpSrcComp.CanvasOffsetX;
                tmpDestComp.CanvasOffsetY = tmpSrcComp.CanvasOffsetY;
                tmpDestComp.CanvasScaleX = tmpSrcComp.CanvasScaleX;
                tmpDestComp.CanvasScaleY = tmpSrcComp.CanvasScaleY;
                tmpResultComp = tmpDestComp;
            }
            return tmpResultComp;
        }

        #endregion

        #region filed

        private static CanvasManager _instance = null;

        private Camera _viewAreaCam = null;
        private Camera _workAreaCam = null;

        private ViewCanvasComp _viewCanvasComp = null;

        /// <summary>
        /// File name that Initialize joins to roamingPath with a slash.
        /// </summary>
        private string _cacheCanvasConfig = "CanvasConfig.json";

        /// <summary>
        /// Ratio from the previous Extend call. It starts at 1, so the first call scales relative
        /// to 1.
        /// </summary>
        private float _lastScaleRatio = 1;

        #endregion
    }
}
