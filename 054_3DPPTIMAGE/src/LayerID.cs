	/*
	 * Looks up the Unity layer numbers that the image, frame and photo wall objects use. The names
	 * come from ImageCompInitialize.Instance and are read once, the first time LayerID is used, so
	 * that instance must be ready by then.
	 */
	using UnityEngine;

namespace _3DPPT_IMAGE
{
	/// <summary>
	/// An undefined layer name gives -1 here, because that is what LayerMask.NameToLayer returns
	/// for unknown names.
	/// </summary>
	public class LayerID
	{ 
		//图片图层
		public static int LayerImage = LayerMask.NameToLayer(ImageCompInitialize.Instance.imageLayerName);
		//边框根节点
		public static int LayerFrameRoot = LayerMask.NameToLayer(ImageCompInitialize.Instance.frameRootLayerName);
		//边框
		public static int LayerFrame = LayerMask.NameToLayer(ImageCompInitialize.Instance.frameLayerName);
		//照片墙
		public static int LayerPhotoWall = LayerMask.NameToLayer(ImageCompInitialize.Instance.photoWallLayerName);
		//照片墙图片
		public static int LayerPhotoWallItem = LayerMask.NameToLayer(ImageCompInitialize.Instance.photoWallItemLayerName);
	}
}
