/*
 * Loads chart colours and chart templates from JSON under the streaming assets folder and keeps
 * them in a lazily created singleton. InitLoadChartData first reads the colour table into
 * ChartTemplateData and then requests each of the four template types. The first request reads and
 * parses the template file, filling the histogram, line and pie lists. Each request then hands the
 * matching list to LoadChartTemplateCallBack, whose registered ParseChartTemplateData stores it in
 * ChartTypeData. A language change clears the loaded flag and reloads, so the header labels are
 * rebuilt, while LoadChartColor separately parses a fixed colour file into the solid, gradient and
 * texture colour lists.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using PriviZo.ThreeDChart;
using UnityEngine;
using SylaTec;
using MultiLanguage;

namespace EltaTix {
	public class ChartManager {
		private static ChartManager instance = null;
		private static readonly object locker = new object ();

		public static ChartManager Instance {
			get {
				// Double-checked locking: the outer null test skips the lock once the instance
				// exists, and the inner test under locker stops two threads that both saw null
				// from each creating an instance.
				if (instance == null) {
					lock (locker) {
						if (instance == null) {
							instance = new ChartManager ();
						}
					}

				}
				return instance;
			}
		}

        public delegate void LoadChartTemplateEvent(List<ChartTemplate> templateList, ChartType type);

        public event LoadChartTemplateEvent LoadChartTemplateCallBack;

        List<ChartTemplate> _histogramTemplateList = new List<ChartTemplate>();
        List<ChartTemplate> _lineTemplateList = new List<ChartTemplate>();
        List<ChartTemplate> _pieTemplateList = new List<ChartTemplate>();
        List<List<ChartColor>> _allChartColorList = new List<List<ChartColor>>();
        List<Color32> _solidColors = new List<Color32>();
        List<GradientColor> _gradientColors = new List<GradientColor>();
        public List<string> _textureColors = new List<string>();
        private bool _isChartTemplateLoaded = false;
        private Dictionary<ChartType, List<ChartTemplate>> _chartTypeData = new Dictionary<ChartType,List<ChartTemplate>>();
        public Dictionary<ChartType, List<ChartTemplate>> ChartTypeData => _chartTypeData;

        public List<Color32> solidColors
        {
            get
            {
                return _solidColors;
            }
        }

        public List<GradientColor> gradientColors
        {
            get
            {
                return _gradientColors;
            }
        }

        public List<string> textureColors
        {
            get
            {
                return _textureColors;
            }
        }

		public void InitLoadChartData ()
        {
            InitLoadChartColor();
            InitLoadChartType();
            MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged;
		}

        private void Instance_OnLanguageChanged(object sender, EventArgs e)
        {
            // The flag is cleared on every pass, so each of the four calls re-reads and re-parses
            // the template file instead of reusing the cached lists.
            for (int i = 0; i < 4; i++)
            {
                _isChartTemplateLoaded = false;
                LoadChartTemplate((ChartType)i);
            }
        }

        public void InitLoadChartColor()
        {
            // A missing file on Windows, or empty text on other platforms, sets nothing and logs
            // nothing. Windows reads through File, and other platforms go through
            // WWWUtility.LoadTextSync.
            string configPath = Path.Combine(AppManager.Instance.StreamingAssetsPath, ChartEditControl.Instance.ChartColorPath);
            //读颜色表，需要非常谨慎
            if (PlatformUtility.IsWindows)
            {
                if (File.Exists(configPath))
                {
                    string jsonText = File.ReadAllText(configPath);
                    if (string.IsNullOrEmpty(jsonText) == false)
                    {
                        List<List<ChartColor>> chartColorData = JsonConvert.DeserializeObject<List<List<ChartColor>>>(jsonText);
                        LoadChartTextures(chartColorData);
                        ChartTemplateData.SetChartColorList(chartColorData);
                    }
                }
            }
            else
            {
                //同步方法中无法调用协成释放资源, 否则报错
                string jsonText = WWWUtility.LoadTextSync(configPath);
                if (string.IsNullOrEmpty(jsonText) == false)
                {
                    List<List<ChartColor>> chartColorData = JsonConvert.DeserializeObject<List<List<ChartColor>>>(jsonText);
                    LoadChartTextures(chartColorData);
                    ChartTemplateData.SetChartColorList(chartColorData);
                }
            }
        }

        public void InitLoadChartType()
        {
            // Removing the handler before adding it keeps ParseChartTemplateData subscribed only
            // once, however often this method runs.
            LoadChartTemplateCallBack -= ParseChartTemplateData;
            LoadChartTemplateCallBack += ParseChartTemplateData;
            for (int i = 0; i < 4; i++)
            {
                LoadChartTemplate((ChartType)i);
            }
        }

        private void ParseChartTemplateData(List<ChartTemplate> templatelist, ChartType type)
        {
            // Overwrites any earlier list for the type, so ChartTypeData holds the most recently
            // delivered list.
            _chartTypeData[type] = templatelist;
        }

        public void Release()
        {
            // Dropping all subscribers also removes ParseChartTemplateData, so InitLoadChartType
            // must run again before templates reach ChartTypeData. _chartTypeData itself is not
            // cleared here.
            LoadChartTemplateCallBack = null;
            _histogramTemplateList?.Clear();
            _lineTemplateList?.Clear();
            _pieTemplateList?.Clear();
            _allChartColorList?.Clear();
            _textureColors?.Clear();
            _solidColors?.Clear();
            _gradientColors?.Clear();
            _isChartTemplateLoaded = false;
            MultiLanguageManager.Instance.OnLanguageChanged -= Instance_OnLanguageChanged;
        }

		
		private void LoadChartTextures(List<List<ChartColor>> colors)
        {
        }

		public void LoadChartTemplate (ChartType type)
        {
            // Once the templates are parsed, Line picks the line list, Pie picks the pie list and
            // any other type falls back to the histogram list. Nothing is read from disk in this
            // case.
            if (_isChartTemplateLoaded)
            {
                List<ChartTemplate> templateList = type == ChartType.Line ? _lineTemplateList : (type == ChartType.Pie ? _pieTemplateList : _histogramTemplateList);
                if (LoadChartTemplateCallBack != null)
                {
                    LoadChartTemplateCallBack(templateList, type);
                }
                return;
            }
            // If the file is missing or empty, the flag stays false and no callback fires. The
            // next call tries to read the file again.
            string configPath = Path.Combine(AppManager.Instance.StreamingAssetsPath, ChartEditControl.Instance.ChartTemplatePath);
            if (PlatformUtility.IsWindows)
            {
                if (File.Exists(configPath))
                {
                    string jsonText = File.ReadAllText(configPath);
                    if (string.IsNullOrEmpty(jsonText) == false)
                    {
                        ParseChartTemplate(jsonText, type);
                    }
                }
            }
            else
            {
                //同步方法中无法调用协成释放资源, 否则报错
                string jsonText = WWWUtility.LoadTextSync(configPath);
                if (string.IsNullOrEmpty(jsonText) == false)
                {
                    ParseChartTemplate(jsonText, type);
                }
            }
        }

        private void ParseChartTemplate(string text, ChartType type)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // The flag is set before the recursive LoadChartTemplate call at the end, so that
                // call takes the cached branch and raises the callback instead of reading the file
                // again.
                _isChartTemplateLoaded = true;
                // Expects a JSON object with Histogram, Line and Pie arrays. All three lists are
                // replaced, whichever type was requested.
                JToken jtoken = JToken.Parse(text);
                _histogramTemplateList = JsonConvert.DeserializeObject<List<ChartTemplate>>(jtoken["Histogram"].ToString());
                _lineTemplateList = JsonConvert.DeserializeObject<List<ChartTemplate>>(jtoken["Line"].ToString());
                _pieTemplateList = JsonConvert.DeserializeObject<List<ChartTemplate>>(jtoken["Pie"].ToString());
                ConvertChartLanguageID(_histogramTemplateList);
                ConvertChartLanguageID(_lineTemplateList);
                ConvertChartLanguageID(_pieTemplateList);
                LoadChartTemplate(type);
            }
        }

        /// <summary>
        /// Rewrites the header cells of each template's chartData grid. Column 0 of rows 1 and up
        /// gets ChartEdit_Classification + row index, row 0 of columns 1 and up gets
        /// ChartEdit_Series + column index, and cell [0,0] is left as is. For a 3 by 4 grid, [1,0]
        /// and [2,0] take the classification value with 1 and 2, and [0,1] to [0,3] take the series
        /// value with 1 to 3.
        /// </summary>
        public void ConvertChartLanguageID(List<ChartTemplate> chartDataList)
        {
            if (chartDataList == null) return;

            for (int i = 0; i < chartDataList.Count; i++)
            {
                for (int m = 1; m < chartDataList[i].chartData.GetLength(0); m++)
                {
                    chartDataList[i].chartData[m, 0] = MultiLanguageDef.ChartEdit_Classification + m;
                }
                for (int n = 1; n < chartDataList[i].chartData.GetLength(1); n++)
                {
                    chartDataList[i].chartData[0, n] = MultiLanguageDef.ChartEdit_Series + n;
                }
            }
        }

		public List<List<ChartColor>> LoadChartColor ()
        {
            // Returns the cached list when it has entries, so the file is parsed and the colour
            // lists are appended to only until a load yields a non-empty list.
            if (_allChartColorList != null && _allChartColorList.Count > 0)
            {
                return _allChartColorList;
            }
			// Uses a fixed path, unlike the ChartEditControl path used by InitLoadChartColor. On
			// failure an error is logged and the current _allChartColorList, possibly empty, is
			// returned.
			string configPath = Application.streamingAssetsPath + "/ThirdPlugins/3DChart/ChartColor.json";
            string jsonText = string.Empty;
			//读颜色表，需要非常谨慎
			if (PlatformUtility.IsWindows) {
				if (File.Exists (configPath)) {
					jsonText = File.ReadAllText (configPath);
				} else {
					LogHelper.Log ("Load Chart Config Color: Can't find config file. File Path: " + configPath, LogHelper.LogType.Error);
				}
			} else {
				jsonText = WWWUtility.LoadTextSync (configPath);
			}

			if (string.IsNullOrEmpty (jsonText)) {
				LogHelper.Log ("Load Chart Config Color: Can't load config. File Path: " + configPath, LogHelper.LogType.Error);
			} else {
				ParseLocalChartColor (jsonText);
			}
            return _allChartColorList;
        }

        private void ParseLocalChartColor(string jsonText)
        {
            // Replaces _allChartColorList but appends to _solidColors, _gradientColors and
            // _textureColors without clearing them. Only Release empties those lists.
            _allChartColorList = JsonConvert.DeserializeObject<List<List<ChartColor>>>(jsonText);
            for (int i = 0; i < _allChartColorList.Count; i++)
            {
                List<ChartColor> colorList = _allChartColorList[i];
                for (int j = 0; j < colorList.Count; j++)
                {
                    ChartColor color = colorList[j];

                    //纯色
                    if (color.colorType == 0)
                    {
                        _solidColors.Add(MathfHelper.ParseHexstringToColor(color.colorData));
                    }
                    else if (color.colorType == 1)
                    {
                        // A gradient entry must split into exactly three comma-separated parts.
                        // The first part is ignored, and the second and third become color1 and
                        // color2, so "a,b,c" takes color1 from b and color2 from c. Any other part
                        // count is skipped.
                        string[] parts = color.colorData.Split(',');
                        if (parts.Length == 3)
                        {
                            GradientColor gColor = default(GradientColor);
                            gColor.color1 = MathfHelper.ParseHexstringToColor(parts[1]);
                            gColor.color2 = MathfHelper.ParseHexstringToColor(parts[2]);
                            _gradientColors.Add(gColor);
                        }
                    }
                    else if (color.colorType == 2)
                    {
                        // Texture entries keep the raw colorData string. colorType values other
                        // than 0, 1 and 2 are dropped.
                        _textureColors.Add(color.colorData);
                    }
                    
                }
            }
        }
	}
}
