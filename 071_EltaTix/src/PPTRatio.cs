/*
 * Holds one PPTRatioData and moves it to and from JSON. Parse copies known keys from a JObject
 * into the data, and Save writes them back to a file. PPTRatioController creates an instance,
 * parses the config file into it and saves it on release.
 */
using LitJson;
using Newtonsoft.Json.Linq;
using System;

namespace EltaTix
{
    /// <summary>
    /// 保存PPT相关比例信息
    /// </summary>
    public class PPTRatio
    {
        private PPTRatioData _data;
        /// <summary>
        /// 获取设置 PPT数据
        /// </summary>
        public PPTRatioData Data { get { return _data; } }



        /// <summary>
        /// The data object is created here and never replaced, so Data is not null for any
        /// instance.
        /// </summary>
        public PPTRatio()
        {
            _data = new PPTRatioData();
        }

        /// <summary>
        /// A null object logs and leaves the data unchanged. An absent key leaves its field at the
        /// value it already had, such as the constructor defaults. TryParse sets its out value to 0
        /// on failure, so the -1 starting values are never kept: a value of "abc" for
        /// ScreenResolutionW stores 0.
        /// </summary>
        public void Parse(JObject jobj)
        {
            if (jobj == null)
            {
                LogHelper.Log("## Uni Output ## module:3DPPTEditor cls:PPTRatio func:Parse info: parse json null ");
                return;
            }

            JToken jtoken = null;

            if (jobj.TryGetValue("ScreenResolutionW", out jtoken) == true)
            {
                int resW = -1;
                Int32.TryParse(jtoken.ToString(), out resW);
                _data.ScreenResWidth = resW;
            }

            if (jobj.TryGetValue("ScreenResolutionH", out jtoken) == true)
            {
                int resH = -1;
                Int32.TryParse(jtoken.ToString(), out resH);
                _data.ScreenResHeight = resH;
            }

            if (jobj.TryGetValue("PageViewListWidth", out jtoken) == true)
            {
                float pgViewWidth = -1f;
                float.TryParse(jtoken.ToString(), out pgViewWidth);
                _data.PgViewListWidth = pgViewWidth;
            }

            if (jobj.TryGetValue("PageViewListHeight", out jtoken) == true)
            {
                float pgViewHeight = -1f;
                float.TryParse(jtoken.ToString(), out pgViewHeight);
                _data.PgViewListHeight = pgViewHeight;
            }
            
            if (jobj.TryGetValue("LeftMenuRatio", out jtoken) == true)
            {
                float val = 0f;
                float.TryParse(jtoken.ToString(), out val);
                _data.LeftMenuRatio = val;
            }
        }
        /// <summary>
        /// Writes the keys Parse reads to folder/fileName (PPTRatioController.Release), making the
        /// folder when needed. The data already holds the resolution of the window's screen.
        /// </summary>
        public void Save(IntPtr hwnd, string folder, string fileName)
        {
            // PPTPageRatio is neither written here nor read by Parse, so it keeps its default of 1
            // across a save and reload.
            JObject jobj = new JObject
            {
                { "ScreenResolutionW", _data.ScreenResWidth },
                { "ScreenResolutionH", _data.ScreenResHeight },
                { "PageViewListWidth", _data.PgViewListWidth },
                { "PageViewListHeight", _data.PgViewListHeight },
                { "LeftMenuRatio", _data.LeftMenuRatio },
            };
            System.IO.Directory.CreateDirectory(folder);
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, fileName), jobj.ToString());
        }
    }
}
