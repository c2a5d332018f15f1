/*
 * Static helpers for the player: texture format mapping, mode-aware object destruction, snapping
 * sizes to chunk multiples, a generic swap, and turning media paths into usable file paths.
 */
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core.Video;
using System;
using System.IO;
using UnityEngine;
namespace SmashPlayer.Src.Core
{
	public static class SmashPlayerUtil
	{
		#region video
		public static TextureFormat videoTextureFormat { 
		    get { return GetVideoTextureFormat (VideoTextureFormat.RGBA32); } 
		}

		public static TextureFormat GetVideoTextureFormat(VideoTextureFormat videoTextureFormat)
		{

			if (videoTextureFormat == VideoTextureFormat.RGB24)
				return TextureFormat.RGB24;
			else if (videoTextureFormat == VideoTextureFormat.RGBA32)
				return TextureFormat.RGBA32;
			else
				throw new ApplicationException ("Unsupported texture format:" + videoTextureFormat);
		}
		#endregion
		public static void Destroy(UnityEngine.Object obj)
		{
			// Unity does not allow Destroy outside play mode, so edit-time calls use
			// DestroyImmediate.
			if (Application.isPlaying)
				UnityEngine.Object.Destroy (obj);
			else
				UnityEngine.Object.DestroyImmediate (obj);
		}


		public static float RoundSize(float size,float chunkSize)
		{
			if(chunkSize == 0)
				return size;

			int count = Mathf.FloorToInt (size / chunkSize);
			return count * chunkSize;
		}

		/// <summary>
		/// Floors to a chunk multiple, then scales up if the result is below minSize. Size 2, chunk
		/// 3, min 5 floors to 0, becomes 3, and ceil(5/3)=2 gives 6. Size 7 floors to 6, which is
		/// below min 10, so the result is 6*2=12.
		/// </summary>
		public static float RoundSize(float size,float chunkSize,float minSize)
		{
			if(chunkSize == 0)
				return size;

			int count = Mathf.FloorToInt (size / chunkSize);
			float chunkSizeAll = count * chunkSize;
			if (chunkSizeAll < minSize) {
				if (chunkSizeAll == 0)
					chunkSizeAll = chunkSize;
				int count2 = Mathf.CeilToInt (minSize / chunkSizeAll);
				chunkSizeAll = chunkSizeAll * count2;
			}

			return chunkSizeAll;
		}

		public static void Swap<T>(ref T a, ref T b)
		{
			var tmp = a;
			a = b;
			b = tmp;
		}

		public static string GetRealFilePath(string path, string relativePath)
		{
		    var filePath = path.Replace("\\", "//");

			if (!filePath.Contains("://") && !filePath.Contains(":/"))
			{
				filePath = Path.Combine(relativePath, filePath);
			}
			else if (filePath.Contains("file://"))
			{
				filePath = filePath.Replace("file://", "");
			}

		    return filePath;
		}
	}
}
