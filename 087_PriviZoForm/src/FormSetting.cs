/*
 * Holds process-wide static settings for forms: layer and tag names, cell and form sizes, default
 * font, and a shared default FormStyle that is handed out only as copies.
 */
using UnityEngine;
using PriviZo.FlyingText3D;

namespace PriviZo.Form
{
	public class FormSetting
	{
		public delegate string ConvertPathDelegate(string path);
		public static ConvertPathDelegate OnConvertPath;

		public static string FormLayerName{get;set;}//表格的Layer
		/// <summary>
		/// Copied from Text3DSetting once, when this type is first initialised; later changes to
		/// Text3DSetting are not picked up here.
		/// </summary>
		private static string _formTextLayerName = Text3DSetting.TextLayerName; //表格内部3D文字的Layer
		public static string FormTextLayerName
		{
			get { return _formTextLayerName; }
			set { _formTextLayerName = value; }
		}
		public static string FormTag{get;set;}//表格的Tag
		public static string TagGraph{get;set;}//3D模型对象的装饰节点的Tag
		public static string Text3DTag{get;set;}//3D文字对象在一个层级id下的Tag
		public static string TextTag{get;set;}//UGUIText对象在一个层级id下的Tag
        
		public static float MinCellWidth  = 25;
		public static float CellHeight    = 40;
		public static float FormWidth     = 734;
		
		public static string DefaultFont      = "宋体";//表格中3D文字默认的字体
		public static float DefaultFontSize   = 18;//表格中3D文字默认的字体大小
		
		public static bool CanDragPartingLine = true;

		private static FormStyle _formStyle = null;
		public static FormStyle DefaultFormStyle{
			get {
				if(_formStyle ==null){
					_formStyle = new FormStyle();
				}
				// Each read returns a new copy, so a caller that changes the returned style does
				// not change the shared default.
				return _formStyle.Clone() as FormStyle;
			}
			set {
				// A null assignment is ignored, so this property never returns null.
				if(value != null){
					_formStyle = value;
				}
			}
		}
	}
}
