/*
 * Holds the saved state of a formula item, which appears either as SVG markup or as an ordinary
 * image file. It keeps the same pose, size, frame, transparency and hyperlink values as the
 * picture item. The math component checks IsSVGMath to choose between building a vector image from
 * svgContent and loading the file, and in both cases fits the result to the stored Width and
 * Height. The constructor that takes a path reads the picture's pixel size and keeps 720 by 540
 * when reading fails.
 */
using System;
using UnityEngine;

using PriviZo.DataProvider;
using PriviZo.Hyperlink;
using PriviZo.DataProvider.BaseData;

namespace _3DPPT_IMAGE
{
	/// <summary>
	/// 图片组件模型数据
	/// </summary>
	[Serializable]
	public class ItemDataMath : BaseData, IItemDataImage
	{
		/// <summary>
		/// Raw SVG text; in the math component only SVGParseData reads it, on the SVG path.
		/// </summary>
		public string svgContent;

		/// <summary>
		/// True whenever the base item is not a real item; the math component then draws svgContent
		/// instead of loading a file.
		/// </summary>
		public bool IsSVGMath
		{
			get { return !base.IsRealItem; }
		}

		public string Formula
		{
			get; set;
		}
		/// <summary>
		/// 图片裁剪参数
		/// </summary>
		public ImageClipParam ImageClipParam { get; set; }

		private string frameid = string.Empty;
		private Single framesize = 0.75f;
		public ItemDataMath()
		{
			LocalPosition = Vector3.zero;
			LocalRotation = Vector3.zero;
			LocalScale = Vector3.one;
		}
		public ItemDataMath(string resPath)
		{
			LocalPosition = Vector3.zero;
			LocalRotation = Vector3.zero;
			LocalScale = Vector3.one;

			Width = 720f;
			Height = 540f;
			// Unlike the picture item, read failures are dropped without a log, so an unreadable
			// path leaves 720 by 540 with no trace.
			try
			{
				var bmp = System.Drawing.Image.FromFile(resPath);
				Width = bmp.Width;
				Height = bmp.Height;
				bmp.Dispose();
			}
			catch (Exception)
			{
			}
		}
		public string Frameid
		{
			get
			{
				return frameid;
			}
			set
			{
				frameid = value;
			}
		}
		public Single Framesize
		{
			get
			{
				return framesize;
			}
			set
			{
				framesize = value;
			}
		}
		public new Single Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				base.Width = value;
			}
		}
		public new Single Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
			}
		}

		public new Vector3 LocalPosition
		{
			get
			{
				return base.LocalPosition;
			}
			set
			{
				base.LocalPosition = value;
			}
		}
		public new Vector3 LocalRotation
		{
			get
			{
				return base.LocalRotation;
			}
			set
			{
				base.LocalRotation = value;
			}
		}
		public new Vector3 LocalScale
		{
			get
			{
				return base.LocalScale;
			}
			set
			{
				base.LocalScale = value;
			}
		}

		/// <summary>
		/// 图片透明度,值域[0,1],1表示完全透明,0表示完全不透明
		/// </summary>
		public Single ImageTransparency { get; set; }

        public IHyperlinkData Hyperlink { get; set; }

        public override void BackwardAdapt()
        {
            base.BackwardAdapt();
        }

        public override void ForwardAdapt()
        {
            base.ForwardAdapt();
        }
    }
}
