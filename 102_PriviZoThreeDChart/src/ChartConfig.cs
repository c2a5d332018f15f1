/*
 * Central chart settings object, reached through SingletonBase<ChartConfig>.Instance. Layout sizes
 * are serialized fields behind read-only properties, so they can be tuned in the Inspector but not
 * changed from code. Materials, the cursor texture and the drag-control prefab all come from one
 * asset bundle, which is loaded lazily. The first read of a material or control-object property
 * calls LoadAssets, which opens the bundle at AssetbundlePath, takes the prefab and cursor, copies
 * the materials and then unloads the bundle. The two control objects are cached instances that
 * HideControl hides and strips of their control component between uses.
 */
using PriviZo.FlyingText3D;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PriviZo.ThreeDChart
{
    public class ChartConfig : SingletonBase<ChartConfig>
    {
        /// <summary>
        /// These are static and writable, unlike the node-name constants below. ChartControlTag is
        /// the tag that ChartControlBase.Awake puts on each control object, so any value given here
        /// must exist in the project's tag list or Unity throws when the tag is assigned.
        /// </summary>
        public static string ChartTag = "TagChart";
        public static string ChartDataColumnTag = "TagChartDataColumn";
        public static string ChartControlTag = "TagChartControl";

        public static bool IsEdit = true;
        public static string ChartTitle = "图表标题";


        public const string DrawAreaNodeName = "DrawArea";


        public const string DrawAreaTextNode = "DrawAreaTextNode";
        public const string TitleNode = "Title";

        public const string HistogramNode = "Histogram";
        public const string HistogramModelNode = "HistogramModel";


        public const string LineChartNode = "LineChart";
        public const string LineChartLineNode = "LineNode";

        public const string LineChartControlNode = "LineControlNode";
        public const string LineChart3DSingleNode = "LineSingleNode";


        public const string PieChartNode = "PieChart";
        public const string PieChartSectorNode = "SectorNode";

        public const string LegendTextNode = "LegendText";

        /// <summary>
        /// The parameterless LoadAssets passes this path on, so it has to hold the bundle file path
        /// before the first read of ChartGradientMaterial, LineChartColorMaterial, AxisMaterial,
        /// ControlObject or ControlObject2.
        /// </summary>
        public string AssetbundlePath = string.Empty;

        /// <summary>
        /// Serialized, so a prefab can be assigned in the Inspector, but LoadControlObject
        /// overwrites it with the bundle's asset when the bundle loads, and it becomes null if the
        /// bundle lacks that path.
        /// </summary>
        [SerializeField]
        private GameObject _controlPrefab;
        private GameObject _controlObj;
        private GameObject _controlObj2;

        void Awake()
        {

        }

        #region public fields

        /// <summary>
        /// Every setting in this region follows the same pattern: a serialized private field holds
        /// the default and a getter-only property exposes it, so code can read the values but never
        /// change them.
        /// </summary>
        [SerializeField]
        private float _chartDepth = 30;
        public float chartDepth
        {
            get { return _chartDepth; }
        }

        [SerializeField]
        private float _defaultDrawAreaPadding = 3;
        public float defaultDrawAreaPadding
        {
            get
            {
                return _defaultDrawAreaPadding;
            }
        }

        [SerializeField]
        private float _titleYPadding = 10;
        public float titleYPadding
        {
            get
            {
                return _titleYPadding;
            }
        }

        [SerializeField]
        private float _chartDataColumnTextSize = 12;
        public float chartDataColumnTextSize
        {
            get
            {
                return _chartDataColumnTextSize;
            }
        }

        [SerializeField]
        private float _legendYPadding = 3;
        public float legendYPadding
        {
            get
            {
                return _legendYPadding;
            }
        }

        [SerializeField]
        private float _legendItemPadding = 17.4f;
        public float legendItemPadding
        {
            get
            {
                return _legendItemPadding;
            }
        }

        [SerializeField]
        private float _barPaddingPercent = 0.06f;
        public float barPaddingPercent
        {
            get
            {
                return _barPaddingPercent;
            }
        }

        /// <summary>
        /// ChartHorizontalAxis2D_Text uses this size both for the labels it creates and for the
        /// ones it only measures in Occupy, which keeps the two in step.
        /// </summary>
        [SerializeField]
        private float _axisTextSize = 12;
        public float axisTextSize
        {
            get
            {
                return _axisTextSize;
            }
        }

        [SerializeField]
        private float _axisTextPadding = 5;
        public float axisTextPadding
        {
            get
            {
                return _axisTextPadding;
            }
        }


        [SerializeField]
        private float _legendTextSize = 12;
        public float legendTextSize
        {
            get
            {
                return _legendTextSize;
            }
        }

        [SerializeField]
        private int _legendTextCountLimit = 9;
        public int legendTextCountLimit
        {
            get
            {
                return _legendTextCountLimit;
            }
        }

        [SerializeField]
        private float _titleTextSize = 20;
        public float titleTextSize
        {
            get
            {
                return _titleTextSize;
            }
        }


        /// <summary>
        /// Together with axisTextPadding, this sets the gap between the axis and its labels.
        /// AttachText moves the labels down by both values and adds both to the chart's bottom
        /// padding.
        /// </summary>
        [SerializeField]
        private float _axisDepth = 1;
        public float axisDepth
        {
            get
            {
                return _axisDepth;
            }
        }

        [SerializeField]
        private float _axisModelPadding = 10;
        public float axisModelPadding
        {
            get
            {
                return _axisModelPadding;
            }
        }


        /// <summary>
        /// ChartHorizontalAxis2D_Text.AttachText uses this as a cap on label length. With the
        /// default 6, a row name such as "Quarterly" becomes "Quarte...". A value of zero or less
        /// turns truncation off.
        /// </summary>
        [SerializeField]
        private int _horiAxisTextCountLimit = 6;
        public int horiAxisTextCountLimit
        {
            get
            {
                return _horiAxisTextCountLimit;
            }
        }

        [SerializeField]
        private float _gridLineRadius = 0.8f;
        public float gridLineRadius
        {
            get
            {
                return _gridLineRadius;
            }
        }

        [SerializeField]
        private float _lineChartWidth = 3;
        public float lineChartWidth
        {
            get
            {
                return _lineChartWidth;
            }
        }




        [SerializeField]
        private float _pieChartPaddingAngle = 5;
        public float pieChartPaddingAngle
        {
            get
            {
                return _pieChartPaddingAngle;
            }
        }

        #endregion


        /// <summary>
        /// Float approximation of one third.
        /// </summary>
        public const float Part3 = 0.3333333f;



        private List<ItemChart> _chartList = new List<ItemChart>();
        public List<ItemChart> ChartList
        {
            get
            {
                return _chartList;
            }

            set
            {
                _chartList = value;
            }
        }

        private bool _isOpenedPPT = true;
        public bool IsOpenedPPT
        {
            get { return _isOpenedPPT; }
            set { _isOpenedPPT = value;}
        }

        private bool _isChart3D = true;
        public bool IsChart3D
        {
            get { return _isChart3D; }
            set { _isChart3D = value; }
        }

        //图表里的线条的颜色和每一列的颜色列表都应该用这个颜色顺序
        [NonSerialized]
        public Color[] chartColors = new Color[] { Color.red, Color.green, Color.blue, Color.yellow, Color.magenta, Color.cyan, Color.grey };


        //控件贴图
        private static Texture2D _cursorTexture;

        /// <summary>
        /// LoadCursor fills this when the bundle loads, and ChartControlBase.ShowCursor passes it
        /// to the OnShowCursor handler. It stays null until one of the lazy getters has triggered
        /// loading.
        /// </summary>
        public static Texture2D CursorTexture
        {
            get { return _cursorTexture; }
            set { _cursorTexture = value; }
        }
        

        #region 控件材质

        /// <summary>
        /// Each material getter loads the bundle on first use and returns the copied material. The
        /// null check in LoadAssets skips loading while a bundle is held, so a material the bundle
        /// lacked keeps reading as null.
        /// </summary>
        private Material _chartGradientMaterial;
        public Material ChartGradientMaterial
        {
            get
            {
                if(_chartGradientMaterial == null)
                {
                    LoadAssets();
                }
                return _chartGradientMaterial;
            }
        }

        private Material _lineChartColorMaterial;
        public Material LineChartColorMaterial
        {
            get
            {
                if(_lineChartColorMaterial == null)
                {
                    LoadAssets();
                }
                return _lineChartColorMaterial;
            }
        }

        private Material _axisMaterial;
        public Material AxisMaterial
        {
            get
            {
                if(_axisMaterial == null)
                {
                    LoadAssets();
                }
                return _axisMaterial;
            }
        }

        #endregion

        /// <summary>
        /// On first read this creates the cached control from _controlPrefab, after LoadAssets has
        /// filled the prefab. HideControl keeps the instance, so later reads reuse it. If the
        /// object has been destroyed, Unity's overloaded null check makes the next read create a
        /// new one.
        /// </summary>
        public GameObject ControlObject
        {
            get
            {
                if(_controlObj == null)
                {
                    LoadAssets();
                    _controlObj = UnityEngine.Object.Instantiate(_controlPrefab);
                }
                return _controlObj;
            }
        }

        /// <summary>
        /// This is a second, independent instance of the same prefab, so two controls can be in the
        /// scene at once. It follows the same create-on-first-read rule as ControlObject.
        /// </summary>
        public GameObject ControlObject2
        {
            get
            {
                if (_controlObj2 == null)
                {
                    LoadAssets();
                    _controlObj2 = UnityEngine.Object.Instantiate(_controlPrefab);
                }
                return _controlObj2;
            }
        }


        /// <summary>
        /// Each existing control object is hidden and moved to the scene root, so destroying the
        /// chart it was attached to does not destroy the cached object. Its ChartControlBase
        /// component is destroyed while the object stays cached. Unity's Destroy takes effect at
        /// the end of the frame, so the old component is still present until then.
        /// </summary>
        public void HideControl()
        {

            if (_controlObj != null)
            {
                _controlObj.SetActive(false);
                _controlObj.transform.parent = null;

                ChartControlBase chartControlBase = _controlObj.GetComponent<ChartControlBase>();
                GameObject.Destroy(chartControlBase);
            }

            if (_controlObj2 != null)
            {
                _controlObj2.SetActive(false);
                _controlObj2.transform.parent = null;

                ChartControlBase chartControlBase = _controlObj2.GetComponent<ChartControlBase>();
                GameObject.Destroy(chartControlBase);
            }
        }


         string _assetPath;

        AssetBundle _assetbundle;
        internal AssetBundle Assetbundle
        {
            get
            {
                return _assetbundle;
            }
        }

        /// <summary>
        /// The order of steps matters. The prefab and cursor must be read before
        /// LoadMaterialsCallBack runs, because that method unloads the bundle with Unload(false).
        /// That call keeps assets already loaded alive but allows no further loads from the bundle.
        /// </summary>
        public void LoadAssets(string path)
        {
            if (_assetbundle == null)
            {
                _assetPath = path;
                _assetbundle = AssetBundle.LoadFromFile(_assetPath);

                LoadControlObject();
                LoadCursor();
                LoadMaterialsCallBack(_assetbundle);
            }
        }

        private void LoadAssets()
        {
            LoadAssets(AssetbundlePath);
        }


        private void LoadControlObject()
        {
            //加载控件预设
            _controlPrefab = GetAsset<GameObject>(_assetbundle, "assets/Resources/chart/控件-资源.prefab");
        }

        private void LoadCursor()
        {
            //加载光标纹理
            _cursorTexture = GetAsset<Texture2D>(_assetbundle, "assets/Resources/chart/InputField/select.png");
        }

        /// <summary>
        /// Each material is instantiated before the bundle is unloaded, so the chart gets its own
        /// copies and edits to them never reach the bundle's assets. An exception is logged, not
        /// rethrown. Materials assigned before the failure keep their values, and the bundle is
        /// then left loaded.
        /// </summary>
        private void LoadMaterialsCallBack(AssetBundle assetbundle)
        {
            if (assetbundle != null)
            {
                try
                {
                    //加载材质
                    _chartGradientMaterial = GetAsset<Material>(assetbundle, "assets/Resources/chart/chartgradientnoglossmaterial.mat");
                    if (_chartGradientMaterial != null)
                    {
                        _chartGradientMaterial = UnityEngine.Object.Instantiate(_chartGradientMaterial);
                    }
                    _lineChartColorMaterial = GetAsset<Material>(assetbundle, "assets/Resources/chart/linechartcolormaterial.mat");
                    if (_lineChartColorMaterial != null)
                    {
                        _lineChartColorMaterial = UnityEngine.Object.Instantiate(_lineChartColorMaterial);
                    }
                    _axisMaterial = GetAsset<Material>(assetbundle, "assets/Resources/chart/aixsmaterial.mat");
                    if (_axisMaterial != null)
                    {
                        _axisMaterial = UnityEngine.Object.Instantiate(_axisMaterial);
                    }

                    //释放资源
                    assetbundle.Unload(false);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }


        /// <summary>
        /// Contains is checked first, so a name missing from the bundle yields null instead of a
        /// failed LoadAsset call. Callers such as LoadMaterialsCallBack test for that null.
        /// </summary>
        public static T GetAsset<T>(AssetBundle assetbundle, string name) where T : UnityEngine.Object
        {
            T tObject = default(T);
            if (assetbundle.Contains(name))
            {
                tObject = assetbundle.LoadAsset<T>(name);
            }
            return tObject;
        }
    }
}
