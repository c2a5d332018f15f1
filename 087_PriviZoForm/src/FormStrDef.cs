/*
 * Holds the string constants used to look up form assets: bundle names, prefab, cursor and line
 * images, a material and shaders. It also exposes four tag properties that read FormSetting and
 * fall back to Unity's default "Untagged" tag when the setting is null or empty. Two small
 * containers follow. VerticalContent groups live FormItem objects with a column number.
 * VerticalContentData holds CellData and supports a deep Clone.
 */
using System.Collections.Generic;
using UnityEngine;
namespace PriviZo.Form
{
    public class FormStrDef
    {
        public const string AB_FORM = "form";
        public const string AB_FLYINGTEXT3D = "flyingtext3d";
        public const string AB_WORDART     = "wordart";
        public const string AB_CURSOR       = "cursor";

        public const string NAME_LINE_VERTICAL = "V_PartingLine.prefab";
        public const string NAME_LINE_HORIZONTAL = "H_PartingLine.prefab";
        public const string NAME_FORMITEM = "FormItemPrefab.prefab";
        public const string NAME_TABLE = "Table.prefab";

        public const string NAME_CURSOR_ARROW       = "Cursor_arrow.png";
        public const string NAME_CURSOR_VERTICAL    = "Cursor_vertical.png";
        public const string NAME_CURSOR_HORIZONTAL  = "Cursor_horizontal.png";
        public const string NAME_CURSOR_TABLE       = "Cursor_Table";
        public const string NAME_LINE_HORIZONTAL_DOTTED = "card_area0.png";
        public const string NAME_LINE_VERTICAL_DOTTED = "card_area1.png";

        public const string FOMR_MATERIAL_NAME = "FormMat.mat";

        public const string SHADER_3DTEXT = "3DTextUGUI.shader";
        public const string SHADER_PANEL = "3DText-PanelUGUI.shader";
        public const string SHADER_WORDART = "3DText-WordArtUGUI.shader";
        public const string SHADER_COMBINEIMAGE = "3DText-WordArtUGUI.shader";

        /// <summary>
        /// Re-read on every access, so a later change to FormSetting.FormTag takes effect at the
        /// next read. An empty string never reaches the caller; it becomes "Untagged".
        /// </summary>
        public static string TAG_FORM
        {
            get
            {
                if (!string.IsNullOrEmpty(FormSetting.FormTag))
                {
                    return FormSetting.FormTag;
                }
                else {
                    return "Untagged";
                }
            }
        }

        /// <summary>
        /// Same fallback rule, using FormSetting.TagGraph.
        /// </summary>
        public static string TAG_GRAPH
        {
            get
            {
                if (!string.IsNullOrEmpty(FormSetting.TagGraph))
                {
                    return FormSetting.TagGraph;
                }
                else {
                    return "Untagged";
                }
            }
        }

        /// <summary>
        /// Same fallback rule, using FormSetting.Text3DTag.
        /// </summary>
        public static string TAG_TEXT3D
        {
            get
            {
                if (!string.IsNullOrEmpty(FormSetting.Text3DTag))
                {
                    return FormSetting.Text3DTag;
                }
                else {
                    return "Untagged";
                }
            }
        }

        /// <summary>
        /// Same fallback rule, using FormSetting.TextTag.
        /// </summary>
        public static string TAG_TEXT
        {
            get
            {
                if (!string.IsNullOrEmpty(FormSetting.TextTag))
                {
                    return FormSetting.TextTag;
                }
                else {
                    return "Untagged";
                }
            }
        }

    }

    public class VerticalContent
    {
        public List<FormItem> FormItemList = new List<FormItem>();
        private int _colNum = 0;

        /// <summary>
        /// The setter stores the value unchecked; no range check is done.
        /// </summary>
        public int ColNum
        {
            get { return _colNum; }
            set
            {
                _colNum = value;

            }
        }

        /// <summary>
        /// Calls ClearUp on each item but leaves them in FormItemList. A caller that wants the list
        /// empty must clear it separately.
        /// </summary>
        public void ClearUp()
        {
            for (int i = 0; i < FormItemList.Count; i++)
            {
                FormItem formItem = FormItemList[i];
                formItem.ClearUp();
            }
        }
    }
    public class VerticalContentData : System.ICloneable
    {

        /// <summary>
        /// Settable, so it can be set to null from outside. Clone allows for that case.
        /// </summary>
        public List<CellData> FormCellDataList { get; set; }

        public VerticalContentData() {
            FormCellDataList = new List<CellData>();
        }

        /// <summary>
        /// Deep copy: each CellData is cloned through its own Clone. Three cells give a new list of
        /// three independent clones. Each result is cast with as, so a Clone that returns a
        /// non-CellData adds null. If the source list is null, the copy keeps the empty list made
        /// by its constructor.
        /// </summary>
        public object Clone()
        {
            VerticalContentData newVerticalContentData = new VerticalContentData();
            if (FormCellDataList != null)
            {
                newVerticalContentData.FormCellDataList = new List<CellData>();
                for (int i = 0; i < FormCellDataList.Count; i++)
                {
                    newVerticalContentData.FormCellDataList.Add(this.FormCellDataList[i].Clone() as CellData);
                }
            }

            return newVerticalContentData;
        }
    }
}
