/*
 * Describes how a form looks, with colours for the title row, the alternating rows and the line
 * parts, plus text boldness and colour and three line widths; the constructor fills in a complete
 * default style. Clone returns a shallow copy, which is enough because all fields are strings or
 * value types.
 */
using System;
using UnityEngine;

namespace PriviZo.Form
{
	[Serializable]
	public class FormStyle : System.ICloneable
	{
		public string Id;//表格当前样式的ID
		//设置表格颜色，包括部分线条的颜色与行间颜色
		public Color32 TitleRowColor;				//标题行的色
		public bool TitleRowPartLineIsBig;			//标题行部分线条是否为大
		public Color32 IntervalRowColor1;			//交替行颜色0
		public Color32 IntervalRowColor2;			//交替行颜色1
		public Color32 IitleRowPartLineColor;		//标题行的部分线颜色
		public Color32 IntervalRowPartLineColor;	//交替行的行部分线颜色
		public Color32 IntervalColumnPartLineColor;	//交替行的列部分线颜色
		public Color32 RowBorderPartLineColor;		//边框的行部分线颜色
		public Color32 ColumnBorderPartLineColor;	//边框的列部分线颜色
		//3D文字属性
		public bool TitleRowTextIsBold;				//标题行的3D文字是否粗体
		public Color32 TitleRowTextColor;			//标题行的3D文字颜色
		public bool OtherRowTextIsBold;				//表格除标题行之外的其它行是否粗体
		public Color32 OtherRowTextColor;			//表格除标题行之外的其它行的3D文字颜色

		//设置为大的部分线条，除此之外都为小
		public float BigPartLineWidth;				//大部分线条的宽度，默认3个像素
		public float NormalPartLineWidth;			//小部分线条的宽度，默认1个像素
		public float BorderPartLineWidth;			//边框部分线条的宽度，默认2个像素

		public string PreviewPath;
		
		public FormStyle ()
		{
			//以下为默认值，一般不需要改动
			Id = "style_1";
			// Row fills use alpha 235, so they are slightly see-through, while lines and text use
			// 255.
			TitleRowColor = new Color32(42, 99, 125, 235);
			TitleRowPartLineIsBig = true;
			IntervalRowColor1 = new Color32(238, 249, 254, 235);
			IntervalRowColor2 = new Color32(227, 247, 255, 235);
			// One chained assignment gives all five line-part colours the same dark value.
			IitleRowPartLineColor = IntervalRowPartLineColor = IntervalColumnPartLineColor = RowBorderPartLineColor = ColumnBorderPartLineColor = new Color32(35, 42, 46, 255);
			TitleRowTextIsBold = true;
			TitleRowTextColor = new Color32(255, 255, 255, 255);
			OtherRowTextIsBold = false;
			OtherRowTextColor = new Color32(0, 0, 0, 255);
			BigPartLineWidth = 3;
			NormalPartLineWidth = 1;
			BorderPartLineWidth = 2;

		}


		public object Clone()
		{
			// The fields are strings and Color32 structs, so editing a copy's fields does not
			// change the original.
			return this.MemberwiseClone();
		}
	}
}
