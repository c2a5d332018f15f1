/*
 * Form item data built on BaseData: column widths, row heights, row and column counts, a style,
 * vertical content and hyperlink data, plus SVG content for items that are not real items. The
 * constructor gives an empty 720 by 540 form, and Clone returns a copy whose lists and style are
 * new objects.
 */
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using System.Collections.Generic;
using UnityEngine;
using PriviZo.Hyperlink;

namespace PriviZo.Form
{
	/// <summary>
	/// Data about a item (for model or object)
	/// </summary>
	public class ItemDataForm : BaseData
	{
		public string svgContent;
		public Vector3 AnchoredPosition3D;
		public List<float> ColumnWidthList;
		public int FormColumnCount;
		public int FormRowCount;
		public FormStyle Style;
		public List<float> LimitHeightForStr;
		public List<float> RowHeightList;
		public List<VerticalContentData> VerticalContentDataList;
		public IHyperlinkData HyperlinkData;

		/// <summary>
		/// True exactly when IsRealItem is false; it keeps no state of its own.
		/// </summary>
		public bool IsSVGForm
		{
			get { return !IsRealItem; }
		}

		/// <summary>
		/// Lists start empty and counts at zero, so a new form has no rows or columns until they
		/// are filled in.
		/// </summary>
		public ItemDataForm()
			: base()
		{
			ColumnWidthList = new List<float>();
			FormColumnCount = 0;
			Style = FormSetting.DefaultFormStyle;
			FormRowCount = 0;
			Height = 540;
			LimitHeightForStr = new List<float>();
			LocalPosition = Vector3.zero;
			LocalRotation = Vector3.zero;
			LocalScale = Vector3.one;
			RowHeightList = new List<float>();
			VerticalContentDataList = new List<VerticalContentData>();
			Width = 720;
		}

		public override void BackwardAdapt()
		{
			base.BackwardAdapt();
		}

		public override void ForwardAdapt()
		{
			base.ForwardAdapt();
		}

		public override object Clone()
		{
			// If base.Clone does not yield an ItemDataForm, a fresh one gets the base fields
			// copied by hand. ExtraPropDic entries with null values are left out, and the rest go
			// through DataConvertUtility.ConvertToInstance.
			ItemDataForm newData = base.Clone() as ItemDataForm;
			if(newData == null)
			{
				newData = new ItemDataForm();
				newData.AbsolutePath = AbsolutePath;
				newData.Width = Width;
				newData.Height = Height;
				newData.Id = Id;
				newData.LocalPosition = LocalPosition;
				newData.LocalRotation = LocalRotation;
				newData.LocalScale = LocalScale;
				newData.ResFile = ResFile;
				newData.OriginRotation = OriginRotation;
				if(ExtraPropDic != null)
				{
					newData.ExtraPropDic = new Dictionary<string, object>();
					foreach(KeyValuePair<string, object> item in ExtraPropDic)
					{
						if(item.Value != null)
						{
							newData.ExtraPropDic[item.Key] = DataConvertUtility.ConvertToInstance(item.Value);
						}
					}
				}
			}
			newData.AnchoredPosition3D = AnchoredPosition3D;
			// Lists are copied into new lists, and each VerticalContentData is cloned, so edits to
			// the clone leave this object untouched. When a source list is null, the clone keeps
			// the list it already had.
			if(ColumnWidthList != null)
			{
				newData.ColumnWidthList = new List<float>();
				newData.ColumnWidthList.AddRange(ColumnWidthList);
			}
			newData.FormColumnCount = FormColumnCount;
			newData.Style = Style == null ? null : Style.Clone() as FormStyle;
			newData.FormRowCount = FormRowCount;
			if(LimitHeightForStr != null)
			{
				newData.LimitHeightForStr = new List<float>();
				newData.LimitHeightForStr.AddRange(LimitHeightForStr);
			}
			if(RowHeightList != null)
			{
				newData.RowHeightList = new List<float>();
				newData.RowHeightList.AddRange(RowHeightList);
			}
			if(VerticalContentDataList != null)
			{
				newData.VerticalContentDataList = new List<VerticalContentData>();
				for(int i = 0; i < VerticalContentDataList.Count; i++)
				{
					newData.VerticalContentDataList.Add(VerticalContentDataList[i].Clone() as VerticalContentData);
				}
			}
			newData.IsRealItem = IsRealItem;
			newData.svgContent = this.svgContent;
			return newData;
		}
	}
}
