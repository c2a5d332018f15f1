/*
 * Owns the process-wide PPTRatio. Initialize builds it and loads the saved JSON config, the
 * setters and getters read and change its data in memory, and Release writes it back to the same
 * file. Until Initialize runs, _pptRatio is null, so the setters do nothing, Release writes
 * nothing and the getters return their defaults. GetHoriLimit and GetVerticalLimit combine the
 * screen size, the corners of an open PageViewList dialog and the stored page ratio into a size
 * limit.
 */
using System;
using UnityEngine;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace EltaTix
{
    public class PPTRatioController
    {
        /// <summary>
        /// Lazily created singleton. The second null check inside the lock stops two threads from
        /// both constructing it.
        /// </summary>
        private static PPTRatioController _instance;
        private static object locker = new object();
        /// <summary>
        /// get ppt ratio controller instance
        /// </summary>
        public static PPTRatioController Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new PPTRatioController();
                        }
                    }
                }
                return _instance;
            }
        }

        private PPTRatio _pptRatio;
        /// <summary>
        /// 获取PPTRatio数据信息
        /// </summary>
        public PPTRatio PPTRatio { get { return _pptRatio; } }

        private string _pptRatioConfigPath = string.Empty;
        private string _pptRatioConfigFilename = string.Empty;

        private PPTRatioController()
        {

        }

        public void Initialize(string roamingPath = "")
        {

            LogHelper.Log("## Uni Output ## module:3DPPTEditor  cls:PPTRatioController func:Initialize info: Init PPTRatio Part");

            // configPath
            _pptRatioConfigPath = roamingPath + "/Config/PPTRatio";
            _pptRatioConfigFilename = "PPTRatioConfig.json";

            // This is created before the file check, so a missing or unreadable file still leaves
            // default data in place. Release then saves that data to this path. With the default
            // empty roamingPath, the folder is "/Config/PPTRatio".
            _pptRatio = new PPTRatio();

            string fileFullPath = Path.Combine(_pptRatioConfigPath, _pptRatioConfigFilename);

            if (!File.Exists(fileFullPath))
            {
                LogHelper.LogError("## Uni Output ## module:3DPPTEditor  cls:PPTRatioController func:Initialize info: file not Exist " + fileFullPath);
                return;
            }

            // A read or JSON error is only logged. The data keeps whatever values it had reached,
            // and Initialize returns normally.
            try
            {
                byte[] fileBytes = File.ReadAllBytes(fileFullPath);

                if (fileBytes != null)
                {
                    string json = Encoding.UTF8.GetString(fileBytes);

                    LogHelper.Log("## Uni Output ## module:3DPPTEditor  cls:PPTRatioController func:Initialize info: json data " + json);

                    JObject jobj = JObject.Parse(json);

                    _pptRatio.Parse(jobj);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError("## Uni Output ## module:3DPPTEditor  cls:PPTRatioController func:Initialize info: Read PPTRatio Exception " + ex.StackTrace);
            }

        }

        /// <summary>
        /// Saves the current data to the path set by Initialize; without an earlier Initialize
        /// nothing is written. Any IO error is logged and swallowed.
        /// </summary>
        public void Release()
        {
            try
            {
                if (_pptRatio != null)
                {
                    _pptRatio.Save(AppManager.MainWindowHandle, _pptRatioConfigPath, _pptRatioConfigFilename);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(" ## Uni Output ## cls:PPTRatioController func:Release info: Release PPTRatioCtrl Exception " + ex.StackTrace);
            }

        }

        #region ppt ration utilities

        /// <summary>
        /// 获得水平方向的最大值
        /// </summary>
        /// <returns></returns>
        public float GetHoriLimit()
        {
            // Falls back to the full screen width when no PageViewList dialog exists, when it
            // yields no corners, or when an exception occurs before the assignment. Otherwise the
            // limit is the gap between Screen.width and the x of the corner at index 2, scaled by
            // PPTPageRatio: width 1920, corner x 1600 and ratio 0.5 give |1920 - 1600| * 0.5 =
            // 160.
            float horLimit = UnityEngine.Screen.width;

            try
            {
                var exDlg = UIManager.Instance.GetExistDlg<EltaTix.PageViewList>();
                Vector2[] corners = exDlg?.GetScreenCorners();

                if (corners != null && corners.Length > 0)
                {
                    float horLimitTopRight = corners[2].x;
                    float left = Mathf.Abs(horLimit - horLimitTopRight);
                    horLimit = left;
                    if (_pptRatio != null && _pptRatio.Data != null)
                        horLimit *= _pptRatio.Data.PPTPageRatio;

                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(" ## Uni Output ## cls:PPTRatioController func:GetHorLimit info: GetHoriLimit Exception " + ex.StackTrace);
            }

            return horLimit;
        }

        /// <summary>
        /// 获得垂直方向的最大值
        /// </summary>
        /// <returns></returns>
        public float GetVerticalLimit()
        {
            // Same rule as GetHoriLimit on the y axis: height 1080, corner y 900 and ratio 1 give
            // 180. Failures fall back to Screen.height.
            float verLimit = UnityEngine.Screen.height;

            try
            {
                var exDlg = UIManager.Instance.GetExistDlg<EltaTix.PageViewList>();
                Vector2[] corners = exDlg?.GetScreenCorners();

                if (corners != null && corners.Length > 0)
                {
                    float horLimitTopRight = corners[2].y;
                    float left = Mathf.Abs(verLimit - horLimitTopRight);
                    verLimit = left;
                    if (_pptRatio != null && _pptRatio.Data != null)
                        verLimit *= _pptRatio.Data.PPTPageRatio;
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(" ## Uni Output ## cls:PPTRatioController func:GetHorLimit info: GetVerticalLimit Exception " + ex.StackTrace);
            }
            return verLimit;
        }

        /// <summary>
        /// 设置Page View List size
        /// </summary>
        /// <param name="pgViewWidth"></param>
        /// <param name="pgViewHeight"></param>
        public void SetPgViewList(float pgViewWidth, float pgViewHeight)
        {
            // Changes only the in-memory data; the values reach the file when Release saves.
            if (_pptRatio != null && _pptRatio.Data != null)
            {
                _pptRatio.Data.PgViewListWidth = pgViewWidth;
                _pptRatio.Data.PgViewListHeight = pgViewHeight;
            }
        }

        /// <summary>
        /// 设置分辨率信息
        /// </summary>
        /// <param name="resX"></param>
        /// <param name="resY"></param>
        public void SetResolution(int resX, int resY)
        {
            if (_pptRatio != null && _pptRatio.Data != null)
            {
                _pptRatio.Data.ScreenResWidth = resX;
                _pptRatio.Data.ScreenResHeight = resY;
            }
        }

        /// <summary>
        /// 获得缓存的Page View List Width
        /// </summary>
        /// <returns></returns>
        public float GetCachePgViewListWidth()
        {
            // Returns -1 before Initialize, and also afterwards when no width was loaded or set,
            // since -1 is the data's default.
            float ret = -1;
            if (_pptRatio != null && _pptRatio.Data != null)
            {
                ret = _pptRatio.Data.PgViewListWidth;
            }
            Debug.Log(" ## Uni Output ## module: uiModule  cls:PPTRatioController func:GetCachePgViewListWidth info: Get Cache Width " + ret);
            return ret;
        }

        /// <summary>
        /// 获得PPTRatio比例
        /// </summary>
        /// <returns></returns>
        public float GetPPTRatio()
        {
            // Returns 1 before Initialize, and PPTPageRatio after it, whose default is also 1.
            float ret = 1;
            if (_pptRatio != null)
            {
                ret = _pptRatio.Data.PPTPageRatio;
            }

            return ret;
        }

        /// <summary>
        /// 返回left菜单窗体比例
        /// </summary>
        /// <returns></returns>
        public float GetLeftMenuRatio()
        {
            // Returns 1 before Initialize, otherwise the loaded or last set ratio.
            float ret = 1f;
            if (_pptRatio != null)
            {
                ret = _pptRatio.Data.LeftMenuRatio;
            }

            return ret;
        }

        /// <summary>
        /// Stores 321.6 times ScreenResolutionHelper.ScaleRatio divided by curWidth: with
        /// ScaleRatio 1.5 and curWidth 964.8, the ratio is 482.4 / 964.8 = 0.5. A curWidth of 0
        /// gives positive infinity, since float division does not throw. Does nothing before
        /// Initialize.
        /// </summary>
        public void SetLeftMenuRatio(float curWidth)
        {
            float oriLeftWidth = 321.6f;
            float oriLeftScaledW = oriLeftWidth * SylaTec.ScreenResolutionHelper.ScaleRatio;
            float newRatio = oriLeftScaledW / curWidth;
            if(_pptRatio != null)
            {
                _pptRatio.Data.LeftMenuRatio = newRatio;
            }
            
        }

        #endregion
    }
}
