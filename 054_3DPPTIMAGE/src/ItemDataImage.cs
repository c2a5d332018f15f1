/*
 * Holds the saved settings of one image item: crop parameters, cut-image data, frame size,
 * hyperlink and transparency, plus its transform and size, which are stored on BaseData. The
 * constructors set an identity transform and empty cut-image strings, and the path constructor
 * also sizes the item from the image file.
 */
using System;
using UnityEngine;
using PriviZo.DataProvider.BaseData;
using PriviZo.Hyperlink;

namespace _3DPPT_IMAGE
{
	public class ItemDataImage : BaseData, IItemDataImage
	{
		public ImageClipParam ImageClipParam { get; set; }
		string frameid = string.Empty;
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

		public string CutImageID { get; set; }
		public string CutImageData { get; set; }
		public CutImageSaveData SaveAsCutImageData { get; set; }

		/// <summary>
		/// 边框大小
		/// </summary>
		float framesize = 0.75f;
		public float Framesize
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

		/// <summary>
		/// These new members only forward to BaseData's members, so reading or writing through
		/// either type touches the same value.
		/// </summary>
		public new float Width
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
		public new float Height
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
		public IHyperlinkData Hyperlink { get; set; }
		public float ImageTransparency { get; set; }
		public override void BackwardAdapt()
		{
			base.BackwardAdapt();
		}

		public override void ForwardAdapt()
		{
			base.ForwardAdapt();
		}

		public ItemDataImage()
		{
			LocalPosition = Vector3.zero;
			LocalRotation = Vector3.zero;
			LocalScale = Vector3.one;
			CutImageData = string.Empty;
			CutImageID = string.Empty;
		}

		/// <summary>
		/// Starts at 720 by 540 and replaces that with the file's pixel size when System.Drawing
		/// can open it. Any failure, such as a missing or unreadable file, silently keeps the
		/// defaults.
		/// </summary>
		public ItemDataImage(string resPath)
		{
			LocalPosition = Vector3.zero;
			LocalRotation = Vector3.zero;
			LocalScale = Vector3.one;
			CutImageData = string.Empty;
			CutImageID = string.Empty;
			Width = 720f;
			Height = 540f;
			try
			{
				var img = System.Drawing.Image.FromFile(resPath);
				Width = img.Width;
				Height = img.Height;
				img.Dispose();
			}
			catch (Exception)
			{
			}
		}
	}
}
