/*
 * Holds the saved state of a photo wall: its pose, the lists of image paths and resource files it
 * shows, and how the pictures are laid out and played. Both lists start empty, and their setters
 * replace a list wholesale. The screen size is taken once, when the object is built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using PriviZo.DataProvider;

namespace _3DPPT_IMAGE
{
	/// <summary>
	/// 图片组件模型数据
	/// </summary>
	[Serializable]
	public class ItemDataPhotoWall : PriviZo.DataProvider.BaseData.BaseData, IItemDataPhotoWall
	{
		/// <summary>
		/// Starts as an empty list rather than null, so callers can add to it straight away unless
		/// a setter stores null.
		/// </summary>
		private List<String> imgPathList = new List<String>();
		private List<String> resFiles = new List<String>();
		public ItemDataPhotoWall()
		{
			LocalPosition = Vector3.zero;
			LocalRotation = Vector3.zero;
			LocalScale = Vector3.one;
			// Captured at construction only; a later change of window size does not update the
			// stored value.
			ScreenSize = new Vector2(Screen.width, Screen.height);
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
		public List<String> ImgPathList
		{
			get
			{
				return imgPathList;
			}
			set
			{
				imgPathList = value;
			}
		}
		public List<String> ResFiles
		{
			get
			{
				return resFiles;
			}
			set
			{
				resFiles = value;
			}
		}

		public Vector2 ScreenSize { get; set; }

		public PhotoWallShowType ShowType { get; set; }
		public ItemImageShowType ImageShowType { get; set; }
		public PhotoWallPlayMode PlayMode
		{
			get; set;
		}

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
