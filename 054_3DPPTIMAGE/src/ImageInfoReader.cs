/*
 * Identifies an image's format from its leading bytes and measures its pixel size. The path
 * overloads read from disk and pass the bytes to the byte-array overloads, which do the work.
 * Format detection compares fixed header bytes, while size detection asks DevIL first and falls
 * back to System.Drawing. Failures are logged and become ImageFormat.Unknown or a zero size rather
 * than being thrown.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using _3DPPT_IMAGE.DevIL;

namespace _3DPPT_IMAGE
{
	public class ImageInfoReader
	{
		#region =========== PUBLIC METHODS ===========		

		/// <summary>
		/// 获取图片的格式
		/// </summary>
		/// <param name="path">图片路径</param>
		/// <returns>图片格式</returns>

		public static ImageFormat GetImageFormat(string path)
		{

			ImageFormat _type = ImageFormat.Unknown;
			if (string.IsNullOrEmpty(path) == false && File.Exists(path))
			{
				try
				{
					using (var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						// The buffer is always 100 bytes, so a shorter file leaves trailing zeros,
						// and the byte-array overload can read up to index 43 without running off
						// the end.
						byte[] _image = new byte[100];
						file.Read(_image, 0, 100);
						_type = GetImageFormat(_image);
					}
				}
				catch (Exception e)
				{
					Log.LogErrorFormat("## Uni Log ## Cls:ImageEditHandler Func:GetImageFormat Info:{0}", e);
				}
			}
			return _type;
		}

		/// <summary>
		/// Checks run in a fixed order and the first match wins; data matching none of them is
		/// reported as Png, not Unknown. It needs at least four bytes, and at least 44 once the EMF
		/// text check is reached.
		/// </summary>
		public static ImageFormat GetImageFormat(byte[] itemImageData)
		{
			if (itemImageData == null)
				return ImageFormat.Unknown;

			var uiB0 = itemImageData[0];
			var uiB1 = itemImageData[1];
			var uiB2 = itemImageData[2];
			var uiB3 = itemImageData[3];

			// "PNG"png //base64:iVBORw0KG  
			if (uiB0 == 137 && uiB1 == 80 && uiB2 == 78 && uiB3 == 71)
				return ImageFormat.Png;

			// "BM"bmp    base64:Qk
			if (uiB0 == 66 && uiB1 == 77)
				return ImageFormat.Bmp;

			// The fourth byte picks Jpeg or Jpg; any other fourth byte falls through to the later
			// checks.
			if (uiB0 == 255 && uiB1 == 216 && uiB2 == 255)
			{
				if (uiB3 == 225)
					return ImageFormat.Jpeg;

				if (uiB3 == 224)
					return ImageFormat.Jpg;

			}
			if ((uiB0 == 215 && uiB1 == 205 && uiB2 == 198 && uiB3 == 154) |
				(uiB0 == 1 && uiB1 == 0 && uiB2 == 9 && uiB3 == 0) |
				(uiB0 == 2 && uiB1 == 0 && uiB2 == 9 && uiB3 == 0))
			{
				return ImageFormat.Wmf;
			}
			if (uiB0 == 71 && uiB1 == 73 && uiB2 == 70 && uiB3 == 56)
				return ImageFormat.Gif;

			//モ?根モo　　=> EMF
			var S = Encoding.ASCII.GetString(itemImageData);
			// Looks for the text emf, ignoring case, at bytes 41 to 43 of the data decoded as
			// ASCII.
			if ("emf".Equals(S.Substring(41, 3), StringComparison.OrdinalIgnoreCase))
				return ImageFormat.Emf;

			return ImageFormat.Png;
		}

		public static Vector2Int GetImageSize(string imageFile)
		{
			var size = Vector2Int.zero;
			if (string.IsNullOrEmpty(imageFile) == false && File.Exists(imageFile))
			{
				var imageData = File.ReadAllBytes(imageFile);
				size = ImageInfoReader.GetImageSize(imageData);
			}
			return size;
		}

		/// <summary>
		/// Loads the data into a temporary DevIL image to read its width and height; if DevIL
		/// rejects it, System.Drawing decodes the same bytes instead. Any exception is logged and
		/// the size comes back as zero.
		/// </summary>
		public static Vector2Int GetImageSize(byte[] imageData)
		{
			var result = Vector2Int.zero;
			if (imageData == null || imageData.Length == 0)
				return result;
			try
			{
				var imId = DevILLoader.GenImage();
				DevILLoader.BindImage(imId);
				var ret = DevILLoader.Load(imageData);
				if (ret)
				{
					result.x = DevILLoader.GetInteger(IntName.ImageWidth);
					result.y = DevILLoader.GetInteger(IntName.ImageHeight);
				}
				else
				{
					using (var ms = new MemoryStream(imageData))
					{
						using (var img = System.Drawing.Image.FromStream(ms))
						{
							result.x = img.Width;
							result.y = img.Height;
						}
					}
				}

				DevILLoader.DeleteImage(imId);
			}
			catch (Exception e)
			{
				Debug.LogError("Error! Cannot load image from data:" + e);
			}
			return result;
		}
		#endregion
	}
}
