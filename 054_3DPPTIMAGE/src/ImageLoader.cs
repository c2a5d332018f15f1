/*
 * Turns image files or byte buffers into Unity Texture2D objects, mostly through DevIL, with
 * System.Drawing for GIF frames and a WWW-based loader off Windows. Each DevIL use follows the
 * same sequence: generate an image id, bind it, load bytes, then query or copy from the bound
 * image and delete the id. The calls in between act on whichever image is bound at that moment. A
 * single lazily created instance initialises DevIL once. AddImage queues one coroutine per file on
 * a task queue, and each coroutine reports its texture through a callback with its index and the
 * list size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using System.Drawing;
using System.Drawing.Imaging;
using _3DPPT_IMAGE.DevIL;

namespace _3DPPT_IMAGE
{
	public class ImageLoader
	{
		/// <summary>
		/// Created once under AsyncLocker by Instance. The second null check inside the lock makes
		/// sure that two threads racing past the first check build only one loader.
		/// </summary>
		private static ImageLoader _instance;

		public static ImageLoader Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (AsyncLocker)
					{
						if (_instance == null)
						{
							_instance = new ImageLoader();
						}
					}
				}
				return _instance;
			}
		}

		/// <summary>
		/// Private so that DevIL's global setup and the AbsoluteOrigin switch happen once, through
		/// Instance.
		/// </summary>
		private ImageLoader()
		{
			DevILLoader.Init();
			DevILLoader.Enable(EnableCap.AbsoluteOrigin);
		}

		/// <summary>
		/// Finds out whether DevIL can decode the file by loading it into a temporary image, which
		/// is deleted before returning. A missing file gives false without touching DevIL.
		/// </summary>
		public bool CanLoad(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return false;
			var id = DevILLoader.GenImage();
			DevILLoader.BindImage(id);
			var data = File.ReadAllBytes(path);
			var ret = DevILLoader.Load(data);
			DevILLoader.DeleteImage(id);
			return ret;
		}

		public bool CanLoad(byte[] buffer)
		{
			if (buffer == null || buffer.Length == 0)
				return false;
			var id = DevILLoader.GenImage();
			DevILLoader.BindImage(id);
			var ret = DevILLoader.Load(buffer);
			DevILLoader.DeleteImage(id);
			return ret;
		}

		/// <summary>
		/// An empty or missing path calls failedCallback with FileNotExist; otherwise the path
		/// drives LoadImage.
		/// </summary>
		Texture2D LoadImageFromFile(string filename, bool compress = false, bool mipmap = false, bool readable = false, UnityEngine.Events.UnityAction<ErrorType> failedCallback = null)
		{
			if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
			{
				failedCallback?.Invoke(ErrorType.FileNotExist);
				return null;
			}
			return LoadImage(filename, null, compress, mipmap, readable, failedCallback);
		}

		/// <summary>
		/// This only supports jpeg,bmp,wmf,png,gif,emf set of image.
		/// </summary>
		/// <param name="imageData"></param>
		/// <param name="compress"></param>
		/// <param name="mipmap"></param>
		/// <param name="readable"></param>
		/// <returns></returns>
		public Texture2D LoadImageFromData(byte[] imageData, bool compress = false, bool mipmap = false, bool readable = false, UnityEngine.Events.UnityAction<ErrorType> failedCallback = null)
		{
			if (imageData == null || imageData.Length == 0)
			{
				failedCallback?.Invoke(ErrorType.Other);
				return null;
			}
			return LoadImage(null, imageData, compress, mipmap, readable, failedCallback);
		}

		/// <summary>
		/// Uses either filename or buffer, and filename wins when both are given. Returns null,
		/// after reporting through failedCallback, when decoding fails or either side exceeds 8192
		/// pixels. An exception is reported as OutOfMemory or Other and then rethrown. The DevIL
		/// image is deleted on each of these paths.
		/// </summary>
		Texture2D LoadImage(string filename, byte[] buffer, bool compress = false, bool mipmap = false, bool readable = false, UnityEngine.Events.UnityAction<ErrorType> failedCallback = null)
		{
			Texture2D tex;
			var mId = 0;
			try
			{
				mId = DevILLoader.GenImage();
				DevILLoader.BindImage(mId);
				var isOk = false;
				if (!string.IsNullOrEmpty(filename))
				{
					if (!isOk)
						isOk = DevILLoader.Load(GetFileBytes(filename));
				}
				else if (buffer != null)
				{
					isOk = DevILLoader.Load(buffer);
				}


				tex = null;
				if (isOk)
				{
					var width = DevILLoader.GetInteger(IntName.ImageWidth);
					var height = DevILLoader.GetInteger(IntName.ImageHeight);

					// The 8192 limit is checked before any texture or pixel buffer is allocated.
					if (width > 8192 || height > 8192)
					{
						Debug.LogWarningFormat("Error! Texture has out of range Width:{0},Height:{1}", width, height);
						failedCallback?.Invoke(ErrorType.OutOfMemory);
						DevILLoader.DeleteImage(mId);
						return null;
					}

					var channelFormat = DevILLoader.GetFormat();
					ChannelFormat copyFormat;
					UnityEngine.TextureFormat textureFormat;
					int bufferSize = 0;
					// Only plain RGB keeps three bytes per pixel; every other DevIL format is
					// converted to RGBA during the copy. For a 100 by 50 RGB image the buffer is
					// 100*50*3 = 15000 bytes, exactly the raw size of an RGB24 texture, as
					// LoadRawTextureData requires.
					if (channelFormat == ChannelFormat.RGB)
					{
						copyFormat = ChannelFormat.RGB;
						textureFormat = TextureFormat.RGB24;
						bufferSize = width * height * 3;
					}
					else
					{
						copyFormat = ChannelFormat.RGBA;
						textureFormat = TextureFormat.RGBA32;
						bufferSize = width * height * 4;
					}

					// The mipmap flag only produces a warning; the texture is always created
					// without a mip chain.
					if (mipmap)
					{
						Debug.LogWarning("暂不支持设置mipmap");
					}
					tex = new Texture2D(width, height, textureFormat, false);
					tex.wrapMode = TextureWrapMode.Clamp;
					tex.filterMode = FilterMode.Bilinear;

					// Pixels pass through an unmanaged buffer sized to the texture's raw data, and
					// the finally frees it even if the copy or upload throws.
					IntPtr destPtr = IntPtr.Zero;
					try
					{
						destPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(bufferSize);
						DevILLoader.CopyPixels(0, 0, 0, width, height, 1, copyFormat, ChannelType.UnsignedByte, destPtr);
						tex.LoadRawTextureData(destPtr, bufferSize);
					}
					finally
					{
						System.Runtime.InteropServices.Marshal.FreeHGlobal(destPtr);
					}
					// Compression happens before Apply. Apply's second argument drops the CPU-side
					// copy unless readable was requested, so a non-readable texture can no longer
					// be read or edited from script.
					if (compress)
					{
						tex.Compress(true);
					}
					tex.Apply(false, !readable);
				}
				else
				{
					failedCallback?.Invoke(ErrorType.Other);
					var ec = DevILLoader.GetError();
					Debug.LogError("Error! LoadImageFailed,ErrorCode:" + ec);
				}
				DevILLoader.DeleteImage(mId);
			}
			catch (Exception e)
			{
				// mId is still 0 if GenImage itself threw, so in that case nothing is deleted.
				if (mId != 0)
					DevILLoader.DeleteImage(mId);
				if (e is OutOfMemoryException)
					failedCallback?.Invoke(ErrorType.OutOfMemory);
				else
					failedCallback?.Invoke(ErrorType.Other);
				throw;
			}
			return tex;
		}

		/// <summary>
		/// Guards the lazy creation of the singleton.
		/// </summary>
		static readonly object AsyncLocker = new System.Object();
		/// <summary>
		/// Pixel budget for each block that BatchSetPixels copies.
		/// </summary>
		static readonly int MaxPixelReadCount = 1024000;
		/// <summary>
		/// Fills the texture in horizontal bands of blockHeight rows, reusing one Color32 array and
		/// one unmanaged buffer for all full bands, then covers the leftover rows with a smaller
		/// pair. For width 2000 and height 1200, blockHeight is 512 and readCount is 2, covering
		/// rows 0 to 1023; the last band starts at row 1024 and has 176 rows.
		/// </summary>
		void BatchSetPixels(Texture2D rgb32Texture, int width, int height)
		{
			//因为玩打赌有限制，所以我们需要先确定一行读取多少像素，如果一行读取的像素数乘以读取的行数均超过限制，则按行读取
			int blockHeight = MaxPixelReadCount / width;
			//确定要读取多少次
			int readCount = height / blockHeight;
			//当前这次读取需要的块大小（width*blockHeight）
			int pixelCount = blockHeight * width;
			Color32[] colors = new Color32[pixelCount];
			IntPtr destPtr = IntPtr.Zero;
			try
			{
				// Four bytes per pixel, matching both the RGBA copy and the size of Color32.
				destPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(pixelCount * 4);

				for (int i = 0; i < readCount; i++)
				{
					int offset = blockHeight * i;
					ReadImageColors(colors, destPtr, 0, offset, width, blockHeight);
					rgb32Texture.SetPixels32(0, offset, width, blockHeight, colors);
				}
				// The full-band buffer is freed here so that the leftover band can allocate its
				// own.
				System.Runtime.InteropServices.Marshal.FreeHGlobal(destPtr);
				int lastOffset = blockHeight * readCount;
				int lastBlockHeight = height - lastOffset;//最后一次需要读取的像素高度
														  //当还有剩余高度时，还需要按非完整块读取
				if (lastBlockHeight > 0)
				{
					pixelCount = width * lastBlockHeight;

					colors = new Color32[pixelCount];
					destPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(pixelCount * 4);
					ReadImageColors(colors, destPtr, 0, lastOffset, width, lastBlockHeight);
					System.Runtime.InteropServices.Marshal.FreeHGlobal(destPtr);
					rgb32Texture.SetPixels32(0, lastOffset, width, lastBlockHeight, colors);
				}
			}
			catch
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(destPtr);
				throw;
			}
		}

		/// <summary>
		/// Copies a block of the bound DevIL image as RGBA bytes into ptr, then reads that memory
		/// as Color32 values. colorContainer must therefore hold at least blockWidth*blockHeight
		/// entries.
		/// </summary>
		unsafe void ReadImageColors(Color32[] colorContainer, IntPtr ptr, int xoff, int yoff, int blockWidth, int blockHeight)
		{
			DevILLoader.CopyPixels(xoff, yoff, 0, blockWidth, blockHeight, 1, ChannelFormat.RGBA, ChannelType.UnsignedByte, ptr);
			var colorPtr = (Color32*)(void*)ptr;
			Parallel.For(0, blockWidth * blockHeight, index => colorContainer[index] = colorPtr[index]);
		}

		/// <summary>
		/// 加载本地图片
		/// </summary>
		/// <param name="imageFilePath">图像文件路径</param>
		///  <param name="compress">是否压缩</param>
		///  <param name="mipmap">映射分块</param>
		/// <param name="readable">数据是否可读允许编辑纹理</param>
		public Texture2D LoadTexture2D(string imageFilePath, bool compress = false, bool mipmap = false, bool readable = false, UnityEngine.Events.UnityAction<ErrorType> failedCallback = null)
		{
			Texture2D tex2D = null;
			if (!string.IsNullOrEmpty(imageFilePath))
			{
				if (PlatformUtility.IsWindows)
					tex2D = LoadImageFromFile(imageFilePath, compress, mipmap, readable, failedCallback);
				else
				{
					if (!imageFilePath.StartsWith("file://"))
						imageFilePath = "file://" + imageFilePath;
					tex2D = WWWUtility.LoadTextureSync(imageFilePath);
				}
			}
			return tex2D;
		}

		/// <summary>
		/// 读取文件byte[]
		/// </summary>
		/// <param name="filePath">文件路径,android下包含file://</param>
		/// <returns></returns>
		byte[] GetFileBytes(string filePath)
		{
			byte[] bytes = null;
			if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath) || PlatformUtility.IsAndroid)
			{
				if (PlatformUtility.IsAndroid)
				{
					filePath = filePath.Replace("file://", "");
				}
				bytes = File.ReadAllBytes(filePath);
			}
			return bytes;
		}


		/// <summary>
		/// Returns at once for a null or empty list. With isClear, the task queue for taskId is
		/// emptied before new work is added. Each non-empty path gets its own coroutine, tagged
		/// with its position in fileList and the full list count, so skipped empty entries still
		/// count toward total.
		/// </summary>
		internal static void AddImage(List<string> fileList, string taskId, bool isClear, Action OnClearTask = null, Action<int, int, Texture2D, int> OnSimpleImgLoadComplete = null, int insertIndex = -1, UnityEngine.Events.UnityAction<UnityEngine.Events.UnityAction<bool>, int> ShowConfirmUI = null, UnityEngine.Events.UnityAction<string> failedCallback = null)
		{
			if (fileList == null || (fileList != null && fileList.Count <= 0))
				return;

			if (isClear)
			{
				ND3DPPTCommon.TaskQueue.GetTaskQueue(taskId).Clear();
				OnClearTask?.Invoke();
			}

			for (int i = 0; i < fileList.Count; i++)
			{
				if (string.IsNullOrEmpty(fileList[i]))
					continue;
				var coroutine = Instance.LoadImage(i, fileList.Count, fileList[i], OnSimpleImgLoadComplete, insertIndex, null);
				ND3DPPTCommon.TaskQueue.GetTaskQueue(taskId).Add(coroutine);
			}
		}

		/// <summary>
		/// Chooses a decoder by header and platform. GIF files give their first frame through
		/// System.Drawing, Windows decodes synchronously with DevIL, and other platforms wait on
		/// WWWUtility. The coroutine then waits one more frame before calling callback, which
		/// receives null when loading failed.
		/// </summary>
		System.Collections.IEnumerator LoadImage(int index, int total, string filePath, Action<int, int, Texture2D, int> callback = null, int insertIndex = -1, UnityEngine.Events.UnityAction<ErrorType> failedCallback = null)
		{
			Texture2D tex = null;
			if (ImageInfoReader.GetImageFormat(filePath) == ImageFormat.Gif)
			{
				tex = GetFrameFromGIF(filePath);
			}
			else
			{
				if (PlatformUtility.IsWindows)
				{
					tex = LoadImageFromData(GetFileBytes(filePath), false, false, false, failedCallback);
				}
				else
				{
					if (!filePath.StartsWith("file://"))
						filePath = "file://" + filePath;
					yield return WWWUtility.LoadTexture(filePath, (bool b, Texture2D t) =>
					{
						if (b)
							tex = t;
					});
				}
			}
			yield return null;
			callback?.Invoke(index, total, tex, insertIndex);
		}

		/// <summary>
		/// Returns null when frameIndex is past the last frame. The frame is drawn onto a new
		/// Bitmap and copied pixel by pixel, with rows flipped because System.Drawing counts y from
		/// the top and Unity textures count from the bottom. With height 100, source row 0 lands on
		/// texture row 99.
		/// </summary>
		internal Texture2D GetFrameFromGIF(string path, int frameIndex = 0)
		{
			System.Drawing.Image gifImg = System.Drawing.Image.FromFile(path);
			FrameDimension gifDimension = new FrameDimension(gifImg.FrameDimensionsList[0]);
			int frameCount = gifImg.GetFrameCount(gifDimension);
			if (frameIndex >= frameCount)
				return null;
			gifImg.SelectActiveFrame(gifDimension, frameIndex);
			int width = gifImg.Width;
			int height = gifImg.Height;
			Texture2D nextFrameTexture = new Texture2D(width, height);
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height))
			{
				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
				{
					g.DrawImage(gifImg, System.Drawing.Point.Empty);
				}
				for (int x = 0; x < width; x++)
				{
					for (int y = 0; y < height; y++)
					{
						System.Drawing.Color c = bitmap.GetPixel(x, y);
						nextFrameTexture.SetPixel(x, bitmap.Height - 1 - y, new Color32(c.R, c.G, c.B, c.A));
					}
				}
			}
			// Compressed before Apply, and Apply with no arguments keeps the texture readable.
			nextFrameTexture.Compress(true);
			nextFrameTexture.Apply();
			gifImg.Dispose();
			return nextFrameTexture;
		}

		/// <summary>
		/// Tries DevIL first and falls back to System.Drawing reading the file directly. Any
		/// exception, including one caused by a missing file, is reported to failedCallback as
		/// Other and yields a zero size.
		/// </summary>
		public Vector2 GetImageSize(string resPath, UnityEngine.Events.UnityAction<ErrorType> failedCallback = null)
		{
			try
			{
				var size = Vector2.zero;
				var imId = DevILLoader.GenImage();
				DevILLoader.BindImage(imId);
				var bytes = GetFileBytes(resPath);
				var ret = DevILLoader.Load(bytes);
				if (!ret)
				{
					var img = System.Drawing.Image.FromFile(resPath);
					if (img != null)
					{
						size.x = img.Width;
						size.y = img.Height;
						img.Dispose();
						return size;
					}
					else
					{
						failedCallback?.Invoke(ErrorType.Other);
						Debug.LogError("Error! Cannot load image from data");
						return size;
					}
				}

				var width = DevILLoader.GetInteger(IntName.ImageWidth);
				var height = DevILLoader.GetInteger(IntName.ImageHeight);

				size.x = width;
				size.y = height;

				DevILLoader.DeleteImage(imId);
				return size;
			}
			catch (Exception)
			{
				failedCallback?.Invoke(ErrorType.Other);
			}
			return Vector2.zero;
		}
	}
}
