/*
 * Loads the shape catalog and its related configuration from JSON text through SVGAssetLoader and
 * Newtonsoft.Json. ShapeInfo is a lazily created singleton whose first access loads shape groups
 * and shapes. Dash patterns, arrows and colours load on first access while their lists are empty,
 * and styles load only when GetShapeStylePropertyData is called, split into line and non-line
 * lists. Catalog entries map to the CutShapeBasicType, ShapeTypeGroup and ShapeArrowType enums by
 * casting their integer ids, DicShape groups shapes by groupId, and DashedLineData turns
 * comma-separated dash strings into float arrays.
 */
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using NSVGImporter.Data;
using SVGImporter;
using SVGImporter.Utils;


namespace PriviZo.ItemCut
{
    /// <summary>
    /// 虚线
    /// </summary>
    public class DashedLineData : ShapeItemDataBase
    {
        /// <summary>
        /// Comma-separated dash lengths, for example "4,2".
        /// </summary>
        public string strokeDashArray;
        private float[] _dashedArray;

        /// <summary>
        /// Parsed on first read and cached, so later changes to strokeDashArray are not seen; "4,2"
        /// gives [4, 2], and a null or empty string gives an empty array.
        /// </summary>
        public float[] DashedArray
        {
            get
            {
                if (_dashedArray == null)
                {
                    if (string.IsNullOrEmpty(strokeDashArray))
                    {
                        _dashedArray = new float[0];
                        return _dashedArray;
                    }

                    var strArr = strokeDashArray.Split(',');
                    if (strArr.Length > 0)
                    {
                        _dashedArray = new float[strArr.Length];
                        for (var i = 0; i < strArr.Length; i++)
                        {
                            // float.Parse uses the invariant culture and throws on a malformed
                            // entry.
                            _dashedArray[i] = float.Parse(strArr[i], CultureInfo.InvariantCulture);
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
        /// Picks the catalog entry whose id equals the enum's integer value; with several matches
        /// the last one wins, and no match gives an empty array. The result is parsed anew on each
        /// call and is not cached.
        /// </summary>
        public static float[] GetDashedArray(SVGImporter.Data.DashedLineType type)
        {
            int id = (int)type;
            var strokeDashArray = "";
            // Reading ListDashedLineData loads DashedConfig.json if that list is still empty.
            foreach (var t in ShapeInfo.Instance.ListDashedLineData)
            {
                if (t.id != id)
                    continue;
                else
                {
                    strokeDashArray = t.strokeDashArray;
                }
            }
            var _dashedArray = new float[0];
            if (string.IsNullOrEmpty(strokeDashArray))
            {
                return _dashedArray;
            }

            var strArr = strokeDashArray.Split(',');
            if (strArr.Length > 0)
            {
                _dashedArray = new float[strArr.Length];
                for (var i = 0; i < strArr.Length; i++)
                {
                    // Same invariant-culture parse as DashedArray, so a malformed entry throws.
                    _dashedArray[i] = float.Parse(strArr[i], CultureInfo.InvariantCulture);
                }
            }

            return _dashedArray;
        }
    }

    /// <summary>
    /// 图形
    /// </summary>
    public class Shape : ShapeItemDataBase
    {
        /// <summary>
        /// Id of the ShapeGroup this shape belongs to; GroupType and DicShape both key on it.
        /// </summary>
        public int groupId;
        public string name;

        public string svgResName;
        private CutShapeBasicType shapeType = CutShapeBasicType.none;
        public float defaultHeight;
        public float defaultWidth;
        private string svgContent;
        private ShapeTypeGroup shapeGroupType = ShapeTypeGroup.None;

        /// <summary>
        /// Loaded by svgResName on first read; an empty result is loaded again on the next read.
        /// </summary>
        public string SvgContent
        {
            get
            {
                if (string.IsNullOrEmpty(svgContent))
                {
                    svgContent = SVGAssetLoader.LoadText(svgResName);
                }
                return svgContent;
            }
        }

        /// <summary>
        /// Derived by casting the base id to the enum and then cached; an id that maps to none is
        /// cast again on every read.
        /// </summary>
        public CutShapeBasicType ShapeType
        {
            get
            {
                if (shapeType == CutShapeBasicType.none)
                {
                    shapeType = (CutShapeBasicType)id;
                }
                return shapeType;
            }
        }

        /// <summary>
        /// Same caching as ShapeType, cast from groupId.
        /// </summary>
        public ShapeTypeGroup GroupType
        {
            get
            {
                if (shapeGroupType == ShapeTypeGroup.None)
                {
                    shapeGroupType = (ShapeTypeGroup)groupId;
                }

                return shapeGroupType;
            }
        }
    }

    /// <summary>
    /// 颜色
    /// </summary>
    public class ShapeColor : ShapeItemDataBase
    {
        public string hexColor;
    }

    /// <summary>
    /// 图形组
    /// </summary>
    public class ShapeGroup
    {
        public int id;
        public string name;
    }

    /// <summary>
    /// 画板信息
    /// </summary>
    public class ShapeInfo
    {
        private static ShapeInfo _shapeInfo;
        /// <summary>
        /// Null until Shape.json is parsed; GetShape reads this field directly instead of
        /// ListShape.
        /// </summary>
        private List<Shape> _listShape;
        private List<ShapeGroup> _listShapeGroup;

        /// <summary>
        /// Filled once by DicShape and never cleared, so later reloads of the shape list do not
        /// change it.
        /// </summary>
        private readonly Dictionary<int, List<Shape>> _dicShape = new Dictionary<int, List<Shape>>();
        private readonly List<ShapeStylePropertyData> _listStyleOfLine = new List<ShapeStylePropertyData>();
        private readonly List<ShapeStylePropertyData> _listStyleOfRect = new List<ShapeStylePropertyData>();
        /// <summary>
        /// Empty until ListShapeArrow first loads ShapeArrow.json.
        /// </summary>
        private List<ShapeArrowData> _listArrowData = new List<ShapeArrowData>();
        private List<DashedLineData> _listDashedData = new List<DashedLineData>();
        private List<ShapeStylePropertyData> _listStyle = new List<ShapeStylePropertyData>();
        private List<ShapeColor> _listShapeColor = new List<ShapeColor>();

        private ShapeInfo()
        {
        }

        /// <summary>
        /// The first access loads ShapeGroup.json and then Shape.json before returning.
        /// </summary>
        public static ShapeInfo Instance
        {
            get
            {
                if (_shapeInfo == null)
                {
                    _shapeInfo = new ShapeInfo();
                    _shapeInfo.JsonStrToShapeGroupList(ReadShapeJson("ShapeGroup.json"));
                    _shapeInfo.JsonStrToShapeList(ReadShapeJson("Shape.json"));
                }

                return _shapeInfo;
            }
        }

        /// <summary>
        /// Returns true without loading anything; loading happens in Instance and the list getters.
        /// </summary>
        public bool Init()
        {
            return true;
        }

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
                if (_listShape == null)
                {
                    JsonStrToShapeList(ReadShapeJson("Shape.json"));
                }
                
                return _listShape;
            }
        }

        /// <summary>
        /// Reloaded while the list is empty, so an empty DashedConfig.json is read again on each
        /// access.
        /// </summary>
        public List<DashedLineData> ListDashedLineData
        {
            get
            {
                if (_listDashedData.Count == 0)
                {
                    var dashedConfigJson = ReadShapeJson("DashedConfig.json");
                    _listDashedData = JsonConvert.DeserializeObject<List<DashedLineData>>(dashedConfigJson);
                }

                return _listDashedData;
            }
        }

        public List<ShapeArrowData> ListShapeArrow
        {
            get
            {
                if (_listArrowData.Count == 0)
                {
                    var shapeArrowJson = ReadShapeJson("ShapeArrow.json");
                    JsonStrToShapeArrow(shapeArrowJson);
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
                    var shapeColorHex = ReadShapeJson("ShapeColorHex.json");
                    _listShapeColor = JsonConvert.DeserializeObject<List<ShapeColor>>(shapeColorHex);
                }

                return _listShapeColor;
            }
        }

        /// <summary>
        /// Built only while empty, in list order: shapes a, b and c with groupId 1, 1 and 2 give
        /// {1: [a, b], 2: [c]}.
        /// </summary>
        public Dictionary<int, List<Shape>> DicShape
        {
            get
            {
                if (_dicShape.Count.Equals(0))
                {
                    for (var i = 0; i < ListShape.Count; i++)
                    {
                        var obj = ListShape[i];
                        if (_dicShape.ContainsKey(obj.groupId))
                        {
                            _dicShape[obj.groupId].Add(obj);
                        }
                        else
                        {
                            var list = new List<Shape> {obj};
                            _dicShape.Add(obj.groupId, list);
                        }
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
        /// Reparses both files into the lists on every call, but returns DicShape, which is only
        /// built while it is empty.
        /// </summary>
        public Dictionary<int, List<Shape>> GetShapeData()
        {
            var shapeJson = ReadShapeJson("Shape.json");
            var shapeGroupJson = ReadShapeJson("ShapeGroup.json");
            JsonStrToShapeList(shapeJson);
            JsonStrToShapeGroupList(shapeGroupJson);
            return DicShape;
        }

        /// <summary>
        /// The only path that fills ListStyle, ListStyleOfLine and ListStyleOfRect; once styles are
        /// loaded, JsonStrToShapeStyle ignores later calls.
        /// </summary>
        public void GetShapeStylePropertyData()
        {
            var shapeStyleJson = ReadShapeJson("ShapeStyle.json");
            JsonStrToShapeStyle(shapeStyleJson);
        }

        /// <summary>
        /// Keeps the text from the first '[' to the last ']' so a wrapper object
        /// becomes a bare JSON array; content with no '[' throws.
        /// </summary>
        private static string ReadShapeJson(string fileName)
        {
            string strJson = "";
            // The extension is dropped before loading, so "Shape.json" is loaded as "Shape".
            fileName = fileName.Split('.')[0];
            var content = SVGAssetLoader.LoadText(fileName);

            // Null or empty content returns an empty string.
            if (!string.IsNullOrEmpty(content))
            {
                strJson = "[" + content.Split('[')[1];
                // Cuts the kept text just after its last ']'.
                strJson = strJson.Substring(0, strJson.LastIndexOf(']') + 1);
            }
           
            return strJson;
        }

        private void JsonStrToShapeGroupList(string jsonStr)
        {
            _listShapeGroup = JsonConvert.DeserializeObject<List<ShapeGroup>>(jsonStr);
        }

        private void JsonStrToShapeList(string jsonStr)
        {
            // The list is replaced by the deserialized result, so any earlier list is dropped.
            _listShape = new List<Shape>();
            _listShape = JsonConvert.DeserializeObject<List<Shape>>(jsonStr);
        }

        private void JsonStrToShapeStyle(string jsonStr)
        {
            // Runs only while no styles are loaded, so entries are never appended to the line and
            // rect lists twice.
            if (_listStyle.Count == 0)
            {
                _listStyle = JsonConvert.DeserializeObject<List<ShapeStylePropertyData>>(jsonStr);
                for (var i = 0; i < _listStyle.Count; i++)
                {
                    ShapeStylePropertyData tempShapeStyle = _listStyle[i];
                    if (tempShapeStyle.isLine)
                    {
                        _listStyleOfLine.Add(tempShapeStyle);
                    }
                    else
                    {
                        _listStyleOfRect.Add(tempShapeStyle);
                    }
                }
            }
        }

        /// <summary>
        /// Each arrow's arrowType is set by casting its id to ShapeArrowType.
        /// </summary>
        private void JsonStrToShapeArrow(string jsonStr)
        {
            _listArrowData = JsonConvert.DeserializeObject<List<ShapeArrowData>>(jsonStr);
            for (var i = 0; i < _listArrowData.Count; i++)
            {
                var t = _listArrowData[i];
                t.arrowType = (ShapeArrowType) t.id;
            }
        }

        /// <summary>
        /// Linear search by the enum's integer value; returns null when no shape matches.
        /// </summary>
        public Shape GetShape(CutShapeBasicType type)
        {
            int id = (int) type;
            for (var i = 0; i < _listShape.Count; i++)
            {
                if (_listShape[i].id == id)
                {
                    return _listShape[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns None when the type has no catalog entry.
        /// </summary>
        public ShapeTypeGroup GetShapeGroup(CutShapeBasicType type)
        {
            Shape s = GetShape(type);
            return s != null ? s.GroupType : ShapeTypeGroup.None;
        }

        /// <summary>
        /// Returns an empty string when the type has no catalog entry.
        /// </summary>
        public string GetShapeSVGData(CutShapeBasicType type)
        {
            Shape s = GetShape(type);
            return s != null ? s.SvgContent : string.Empty;
        }
    }

    /// <summary>
    /// 样式
    /// </summary>
    public class ShapeStylePropertyData : ShapeItemDataBase
    {
        public int arrowIdEnd;
        public int arrowIdFront;
        public string fillColor;
        public float fillOpacity;
        public bool isLine;
        public string name;
        public string outlineColor;
        public float outlineOpacity;
        public int outlineType;
        public float outlineWidth;
    }
}
