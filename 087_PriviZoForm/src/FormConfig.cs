/*
 * Collects the form rendering constants and the shared assets that forms draw with. The sorting
 * order constants stack the layers, and a higher order draws on top. So a moving parting line
 * covers the mask, which covers parting lines and item cells, which sit above the background. The
 * obsolete static properties forward to FormSetting and share its values. Each asset property
 * loads its asset on first access from the bundle path that FormModule.Instance reports, then
 * keeps it in a static field, so every form gets the same object.
 */
using UnityEngine;

namespace PriviZo.Form{
    public class FormConfig
    {
        /// <summary>
        /// The path is read at each load, so FormModule.Instance must be set before the first asset
        /// property is read. Assets already cached are not reloaded when the path changes.
        /// </summary>
        private static string ABPath { get => FormModule.Instance.AssetBundlePath; }
        /// <summary>
        /// 表单背景层级
        /// </summary>
        public const int BackGroundGridSortingOrder = 1;
        /// <summary>
        /// 单元内容格子层级
        /// </summary>
        public const int ItemGridSortingOrder = 3;
        /// <summary>
        /// 分割线格子层级
        /// </summary>
        public const int PartingLineGridSortingOrder = 4;
        /// <summary>
        /// 遮罩格子层级
        /// </summary>
        public const int MaskGridSortingOrder = 5;
        /// <summary>
        /// 移动分割线格子的层级
        /// </summary>
        public const int MovePartingLineSortingOrder = 6;
        [System.Obsolete("Please use FormSetting.MinCellWidth replace.")]
        public static float MIN_LIMIT_WIDTH { get => FormSetting.MinCellWidth; set => FormSetting.MinCellWidth = value; }
        [System.Obsolete("Please use FormSetting.CellHeight replace.")]
        public static float EDITE_ITEM_HEIGHT { get => FormSetting.CellHeight; set => FormSetting.CellHeight = value; }
        /// <summary>
        /// This static field initialiser runs once, when the class is first used, and takes the
        /// cell height of that moment. If CellHeight is 30 then, this stays 22 even after
        /// FormSetting.CellHeight changes.
        /// </summary>
        public static float EDITE_ITEM_TEXT_HEIGHT = EDITE_ITEM_HEIGHT - 8;
        [System.Obsolete("Please use FormSetting.FormWidth replace.")]
        public static float EDIT_WIDTH_SETTING { get => FormSetting.FormWidth; set => FormSetting.FormWidth = value; }
        [System.Obsolete("Please use FormStyle.NormalPartLineWidth replace.")]
        public static float SCALE_EDIT_SETTING = 4f;
        [System.Obsolete("Please use FormStyle.BigPartLineWidth replace.")]
        public static float SCALE_EDIT_BIG_SETTING = 4f;
        [System.Obsolete("Please don't use this.")]
        public static float EDIT_Height_SETTING = 200f;

        public static float SELECT_ITEM_ZONE = 5f;

        /// <summary>
        /// 文本之间的间距
        /// </summary>
        public static float TextPaddding = 6f;
        /// <summary>
        /// Unity's overloaded == treats a destroyed or unloaded asset as null, so the property that
        /// owns the field loads the asset again on its next access.
        /// </summary>
        static Texture2D cursorArrowTexture, cursorVerticalTexture,cursorHorizontalTexture;

        static Sprite _horizontalDottedLine;

        static Sprite _verticalDottedLine;

        static Material _formMat;
        static GameObject _formItemPrefab;
        static GameObject _horiLine;
        static GameObject _vertLine;
        static GameObject _tablePrefab;
        public static Texture2D CursorArrowTexture { 
            get {
                // If the load yields null, nothing is cached, and every later access tries the
                // bundle again.
                if (cursorArrowTexture == null)
                {
                    cursorArrowTexture = FormUtility.GetAssetFromAssetBundle<Texture2D>(ABPath, "Cursor_arrow.png");
                }
                return cursorArrowTexture;
            } 
        }

        public static Texture2D CursorVerticalTexture
        {
            get
            {
                if (cursorVerticalTexture == null)
                {
                    cursorVerticalTexture = FormUtility.GetAssetFromAssetBundle<Texture2D>(ABPath, "Cursor_vertical.png");
                }
                return cursorVerticalTexture;
            }
        }

        public static Texture2D CursorHorizontalTexture
        {
            get
            {
                if (cursorHorizontalTexture == null)
                {
                    cursorHorizontalTexture = FormUtility.GetAssetFromAssetBundle<Texture2D>(ABPath, "Cursor_horizontal.png");
                }
                return cursorHorizontalTexture;
            }
        }

        public static Sprite HorizontalDottedLine { 
            get {
                // The two dotted line sprites are separate bundle entries, each cached in its own
                // field.
                if (_horizontalDottedLine == null)
                {
                    _horizontalDottedLine = FormUtility.GetAssetFromAssetBundle<Sprite>(ABPath, "card_area0.png");
                }
                return _horizontalDottedLine;
            } 
        }

        public static Sprite VerticalDottedLine
        {
            get
            {
                if (_verticalDottedLine == null)
                {
                    _verticalDottedLine = FormUtility.GetAssetFromAssetBundle<Sprite>(ABPath, "card_area1.png");
                }
                return _verticalDottedLine;
            }
        }

        public static Material FormMaterial
        {
            get
            {
                // One material instance goes to every caller, so a change to its properties is
                // seen by all forms that use it.
                if (_formMat == null)
                {
                    _formMat = FormUtility.GetAssetFromAssetBundle<Material>(ABPath, "FormMat.mat");
                }
                return _formMat;
            }
        }

        public static GameObject FormItemPrefab { 
            get {
                // Returns the cached loaded object on each access, so callers receive the same
                // GameObject, not a new instance.
                if (_formItemPrefab == null)
                {
                    _formItemPrefab = FormUtility.GetAssetFromAssetBundle<GameObject>(ABPath, "FormItemPrefab.prefab");
                }
                return _formItemPrefab;
            } 
        }

        public static GameObject HoriLine
        {
            get
            {
                if (_horiLine == null)
                {
                    _horiLine = FormUtility.GetAssetFromAssetBundle<GameObject>(ABPath, "H_PartingLine.prefab");
                }
                return _horiLine;
            }
        }

        public static GameObject VertLine
        {
            get
            {
                if (_vertLine == null)
                {
                    _vertLine = FormUtility.GetAssetFromAssetBundle<GameObject>(ABPath, "V_PartingLine.prefab");
                }
                return _vertLine;
            }
        }

        public static GameObject TablePrefab
        {
            get
            {
                if (_tablePrefab == null)
                {
                    _tablePrefab = FormUtility.GetAssetFromAssetBundle<GameObject>(ABPath, "Table.prefab");
                }
                return _tablePrefab;
            }
        }
    }
}
