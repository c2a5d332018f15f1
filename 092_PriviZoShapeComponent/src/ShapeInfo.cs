/*
 * Loads the shape catalogue and style settings from JSON text assets through SVGAssetLoader and
 * caches them. Instance creates the single object and loads the group and shape lists at once.
 * Dashes, arrows and colors load on first read while their list is empty. Styles load only when
 * GetShapeStylePropertyData is called, split into line and rect lists. DicShape groups the shape
 * list by groupId once. DashedLineData turns comma-separated dash strings into float arrays.
 */
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using NSVGImporter;
using NSVGImporter.Data;
using SVGImporter;
using SVGImporter.Data;
using SVGImporter.Utils;


namespace PriviZo.ShapeComponent
{
    public class ShapeInfo
    {
        private static ShapeInfo _shapeInfo;
        private List<Shape> _listShape;
        private List<ShapeGroup> _listShapeGroup;


        /// <summary>
        /// 属性：图形样式,这里的属性是用于展示的，点击时需要使用克隆实例
        /// </summary>
        private readonly List<ShapeStylePropertyData> _listStyleOfLine = new List<ShapeStylePropertyData>();
        /// <summary>
        /// Holds styles whose isLine is false.
        /// </summary>
        private readonly List<ShapeStylePropertyData> _listStyleOfRect = new List<ShapeStylePropertyData>();

        private List<ShapeArrowData> _listArrowData = new List<ShapeArrowData>();


        /// <summary>
        /// Filled once by DicShape. Later reloads of _listShape do not rebuild it.
        /// </summary>
        private readonly Dictionary<int, List<Shape>> _dicShape = new Dictionary<int, List<Shape>>();
        private List<DashedLineData> _listDashedData = new List<DashedLineData>();
        private List<ShapeStylePropertyData> _listStyle = new List<ShapeStylePropertyData>();
        private List<ShapeColor> _listShapeColor = new List<ShapeColor>();

        private ShapeInfo()
        {
        }

        public static ShapeInfo Instance
        {
            get
            {
                if (_shapeInfo == null)
                {
                    _shapeInfo = new ShapeInfo();
                    // Groups are loaded before shapes.
                    _shapeInfo.JsonStrToShapeGroupList(ReadShapeJson("ShapeGroup.json"));
                    _shapeInfo.JsonStrToShapeList(ReadShapeJson("Shape.json"));
                }

                return _shapeInfo;
            }
        }

        /// <summary>
        /// Reloads only while the list is null, so a null result from deserializing is retried on
        /// the next read.
        /// </summary>
        public List<ShapeGroup> ListShapeGroup
        {
            get
            {
                if (_listShapeGroup == null)
                {
                    JsonStrToShapeGroupList(ReadShapeJson("ShapeGroup.json"));
                }

                return _listShapeGroup;
            }
        }

        public List<Shape> ListShape
        {
            get
            {
                if (_listShape == null) JsonStrToShapeList(ReadShapeJson("Shape.json"));

                return _listShape;
            }
        }

        /// <summary>
        /// An empty list counts as not loaded, so a config with no entries is read again on every
        /// access.
        /// </summary>
        public List<DashedLineData> ListDashedLineData
        {
            get
            {
                if (_listDashedData.Count == 0)
                {
                    var strDashedConfig = ReadShapeJson("DashedConfig.json");
                    _listDashedData = JsonConvert.DeserializeObject<List<DashedLineData>>(strDashedConfig);
                }

                return _listDashedData;
            }
        }

        /// <summary>
        /// Loaded through JsonStrToShapeArrow, so each entry's arrowType is set from its id.
        /// </summary>
        public List<ShapeArrowData> ListShapeArrow
        {
            get
            {
                if (_listArrowData.Count == 0)
                {
                    var strConnector = ReadShapeJson("ShapeArrow.json");
                    JsonStrToShapeArrow(strConnector);
                }

                return _listArrowData;
            }
        }

        public List<ShapeColor> ListShapeColor
        {
            get
            {
                if (_listShapeColor.Count == 0)
                {
                    var strConnector = ReadShapeJson("ShapeColorHex.json");

                    _listShapeColor = JsonConvert.DeserializeObject<List<ShapeColor>>(strConnector);
                }

                return _listShapeColor;
            }
        }

        /// <summary>
        /// Entries keep their ListShape order within each group. For example, shapes a and b with
        /// groupId 1 and c with groupId 2 give {1:[a,b], 2:[c]}. Built only while the dictionary is
        /// empty.
        /// </summary>
        public Dictionary<int, List<Shape>> DicShape
        {
            get
            {
                if (_dicShape.Count.Equals(0))
                    for (var i = 0; i < ListShape.Count; i++)
                    {
                        var shape = ListShape[i];
                        if (_dicShape.ContainsKey(shape.groupId))
                        {
                            _dicShape[shape.groupId].Add(shape);
                        }
                        else
                        {
                            var temp = new List<Shape>();
                            temp.Add(shape);
                            _dicShape.Add(shape.groupId, temp);
                        }
                    }

                return _dicShape;
            }
        }

        public List<ShapeStylePropertyData> ListStyleOfLine
        {
            get { return _listStyleOfLine; }
        }

        public List<ShapeStylePropertyData> ListStyleOfRect
        {
            get { return _listStyleOfRect; }
        }

        public List<ShapeStylePropertyData> ListStyle
        {
            get { return _listStyle; }
        }

        /// <summary>
        /// Re-reads both files, but DicShape returns its existing dictionary once filled, so only
        /// the lists reflect the fresh read.
        /// </summary>
        public Dictionary<int, List<Shape>> GetShapeData()
        {
            var strjson = ReadShapeJson("Shape.json");

            JsonStrToShapeList(strjson);

            var strjson2 = ReadShapeJson("ShapeGroup.json");

            JsonStrToShapeGroupList(strjson2);

            return DicShape;
        }

        /// <summary>
        /// JsonStrToShapeStyle fills only when _listStyle is empty, so repeat calls add no
        /// duplicate line or rect entries.
        /// </summary>
        public void GetShapeStylePropertyData()
        {
            var strjson = ReadShapeJson("ShapeStyle.json");
            JsonStrToShapeStyle(strjson);
        }

        private static string ReadShapeJson(string fileName)
        {
            var strJson = "";
            // Keeps the text before the first dot, so "Shape.json" becomes the asset name "Shape".
            fileName = fileName.Split('.')[0];
            var temStr = SVGAssetLoader.LoadText(fileName);
            if (!string.IsNullOrEmpty(temStr))
            {
                // Removes the wrapper around the JSON array. The text from the first '[' to the
                // last ']' is kept. The file must contain a '[', or the index throws. A missing
                // file gives an empty string.
                strJson = temStr.Substring(temStr.IndexOf('['));
                strJson = strJson.Substring(0, strJson.LastIndexOf(']') + 1);
            }

            return strJson;
        }

        /// <summary>
        /// Does no loading and always returns true.
        /// </summary>
        public bool Init()
        {
            return true;
        }

        /// <summary>
        /// 将Json格式的字符串转为图形分组的列表
        /// </summary>
        /// <param name="jsonStr">Json格式的字符串</param>
        private void JsonStrToShapeGroupList(string jsonStr)
        {
            _listShapeGroup = JsonConvert.DeserializeObject<List<ShapeGroup>>(jsonStr);
        }

        private void JsonStrToShapeList(string jsonStr)
        {
            _listShape = new List<Shape>();
            _listShape = JsonConvert.DeserializeObject<List<Shape>>(jsonStr);
        }

        private void JsonStrToShapeStyle(string jsonStr)
        {
            if (_listStyle.Count == 0)
            {
                _listStyle = JsonConvert.DeserializeObject<List<ShapeStylePropertyData>>(jsonStr);
                for (var i = 0; i < _listStyle.Count; i++)
                {
                    var s = _listStyle[i];
                    if (s.isLine)
                    {
                        _listStyleOfLine.Add(s);
                    }
                    else
                    {
                        _listStyleOfRect.Add(s);
                    }
                }
            }
        }

        private void JsonStrToShapeArrow(string jsonStr)
        {
            _listArrowData = JsonConvert.DeserializeObject<List<ShapeArrowData>>(jsonStr);
            for (var i = 0; i < _listArrowData.Count; i++)
            {
                var arrow = _listArrowData[i];
                // Each arrow's type comes from casting its numeric id.
                arrow.arrowType = (ShapeArrowType)arrow.id;
            }
        }

        /// <summary>
        /// Searches _listShape directly, which Instance has loaded. Returns the first shape whose
        /// id equals the enum's integer value, or null.
        /// </summary>
        public Shape GetShape(ShapeBasicType type)
        {
            int shapeBasicType = (int)type;

            for (int i = 0; i < _listShape.Count; i++)
            {
                if (_listShape[i].id == shapeBasicType)
                {
                    return _listShape[i];
                }
            }

            return null;
        }

        public ShapeTypeGroup GetShapeGroup(ShapeBasicType type)
        {
            var shape = GetShape(type);
            // NONE when the type has no entry.
            return shape != null ? shape.GroupType : ShapeTypeGroup.NONE;
        }

        public string GetShapeSVGData(ShapeBasicType type)
        {
            var shape = GetShape(type);
            return shape != null ? shape.SvgContent : string.Empty;
        }
    }


    //虚线参数配置
    public class DashedLineData : ShapeItemDataBase
    {
        /// <summary>
        /// Comma-separated dash lengths. For example, "4,2" gives DashedArray [4, 2].
        /// </summary>
        public string strokeDashArray;
        private float[] _dashedArray;

        public float[] DashedArray
        {
            get
            {
                // Parsed once and cached. An empty or null string gives a cached empty array.
                if (_dashedArray == null)
                {
                    if (string.IsNullOrEmpty(strokeDashArray))
                    {
                        _dashedArray = new float[0];
                        return _dashedArray;
                    }

                    // float.Parse uses the invariant culture, so "2.5" parses under any locale.
                    var temStr = strokeDashArray.Split(',');
                    if (temStr.Length != 0)
                    {
                        _dashedArray = new float[temStr.Length];
                        for (var i = 0; i < temStr.Length; i++)
                        {
                            _dashedArray[i] = float.Parse(temStr[i], CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        _dashedArray = new float[0];
                    }
                }

                return _dashedArray;
            }
        }

        /// <summary>
        /// Static and uncached. It scans every config entry, and the last entry with a matching id
        /// wins. An unknown type or an empty string gives an empty array.
        /// </summary>
        public static float[] GetDashedArray(DashedLineType type)
        {
            var typeId = (int)type;
            var temStrDashedArray = "";

            foreach (var item in ShapeInfo.Instance.ListDashedLineData)
            {
                if (item.id == typeId)
                {
                    temStrDashedArray = item.strokeDashArray;
                }
            }

            var temArray = new float[0];

            if (string.IsNullOrEmpty(temStrDashedArray))
            {
                return temArray;
            }

            var temStr = temStrDashedArray.Split(',');
            if (temStr.Length != 0)
            {
                temArray = new float[temStr.Length];
                for (var i = 0; i < temStr.Length; i++)
                {
                    temArray[i] = float.Parse(temStr[i], CultureInfo.InvariantCulture);
                }
            }

            return temArray;
        }
    }

    /// <summary>
    /// 颜色配置
    /// </summary>
    public class ShapeColor : ShapeItemDataBase
    {
        public string hexColor;
    }
}
