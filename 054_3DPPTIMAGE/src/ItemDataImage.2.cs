/*
 * Holds the saved state of one picture item on top of BaseData: its pose, its size, its frame
 * choice, its transparency and an optional hyperlink. The constructor that takes a path sizes the
 * item from the picture file itself. The image component later applies these size, pose and frame
 * values to the scene object and writes them back on sync. The redeclared size and pose properties
 * forward to the base storage, so reads and writes through either type share one value.
 */
using System;
using UnityEngine;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.Hyperlink;

namespace _3DPPT_IMAGE
{
	/// <summary>
	/// 图片组件模型数据
	/// </summary>
	[Serializable]
	public class ItemDataImage : BaseData, IItemDataImage
	{
		private string frameid = string.Empty;
		/// <summary>
		/// Frame border factor used until a size is set; the image component passes it to the frame
		/// controller when the frame is built.
		/// </summary>
		private Single framesize = 0.75f;
		public ItemDataImage()
		{
			LocalPosition = Vector3.zero;
			LocalRotation = Vector3.zero;
			LocalScale = Vector3.one;
		}
		public ItemDataImage(string resPath)
		{
			LocalPosition = Vector3.zero;
			LocalRotation = Vector3.zero;
			LocalScale = Vector3.one;

			Width = 720f;
			Height = 540f;
			// If the file cannot be opened as an image, the exception is logged and the 720 by 540
			// defaults stay; a readable 1024 by 768 file gives Width 1024 and Height 768.
			try
			{
				var bmp = System.Drawing.Image.FromFile(resPath);
				Width = bmp.Width;
				Height = bmp.Height;
				bmp.Dispose();
			}
			catch (Exception e)
			{
				Debug.Log(e);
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
