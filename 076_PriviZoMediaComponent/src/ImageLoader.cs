using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using ND3DPPTCommon;

namespace PriviZo.MediaComponent
{
    /// <summary>
    /// Lazily created singleton; the private constructor makes the Instance getter the only way to
    /// get an object, so DevIL is initialised once, when Instance is first read.
    /// </summary>
    public class ImageLoader
    {
        public static ImageLoader _instance = null;
        public static ImageLoader Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ImageLoader();
                }

                return _instance;
            }
        }

        private ImageLoader()
        {
            DevILLoader.ilInit();
        }

        /// <summary>
        /// Returns null when imageData is null or empty, when DevIL cannot decode it, or when no
        /// pixel data comes back. mipmap goes straight to the Texture2D constructor, and the
        /// texture always uses clamp wrapping and bilinear filtering.
        /// </summary>
        public Texture2D LoadImageFromData(byte[] imageData,
            bool mipmap        = false,
            bool use32BitColor = false,
            TextureFormat textureFormat = TextureFormat.RGBA32,
            bool isCompress= true)
        {
            Texture2D loadedTexture = null;

            if (imageData != null && imageData.Length > 0)
            {
                // DevIL writes generated image names into an array; one slot holds the single
                // image used here.
                uint[] imageID = new uint[1];

                DevILLoader.ilEnable         (DevILLoader.IL_ORIGIN_SET);
                DevILLoader.ilGenImages      (1                        , imageID);
                // ilLoadL and ilGetInteger act on whichever image is bound, so binding has to come
                // before them.
                DevILLoader.ilBindImage      (imageID[0]);

                // IL_TYPE_UNKNOWN makes DevIL detect the file format from the bytes themselves.
                bool isLoaded = DevILLoader.ilLoadL    (DevILLoader.IL_TYPE_UNKNOWN    , imageData      , (uint)imageData.Length);

                if (isLoaded)
                {
                    // Reads from the currently bound image, so it has to run after the load and
                    // before ilDeleteImages.
                    Color32[] texColors = GetColorDataFromCurrentImage();

                    if (texColors != null && texColors.Length > 0)
                    {
                        int imageWidth  = DevILLoader.ilGetInteger(DevILLoader.IL_IMAGE_WIDTH);
                        int imageHeight = DevILLoader.ilGetInteger(DevILLoader.IL_IMAGE_HEIGHT);

                        // SetPixels32 needs width*height colours, which is exactly the array
                        // length GetColorDataFromCurrentImage builds from these same two values.
                        loadedTexture = new Texture2D(imageWidth, imageHeight, textureFormat , mipmap);
                        loadedTexture.wrapMode = TextureWrapMode.Clamp;
                        loadedTexture.filterMode = FilterMode.Bilinear;

                        loadedTexture.SetPixels32(texColors, 0);

                        //load mipmaps
                        for (uint i = 1; i < 15; ++i)
                        {
                            // ilActiveMipmap selects mip level i of the bound image; the loop
                            // stops at the first missing level (at most 14) and rebinds the base
                            // image after each step.
                            isLoaded = DevILLoader.ilActiveMipmap(i);

                            if (!isLoaded)
                            {
                                break;
                            }

                            DevILLoader.ilBindImage(imageID[0]);
                        }
                        if (isCompress)
                        {
                            // Compress(false) picks the faster, lower-quality compression; Apply
                            // then uploads the final pixels to the GPU.
                            loadedTexture.Compress(false);
                        }
                        loadedTexture.Apply();

                        // The DevIL copy is no longer needed once the pixels are in the Texture2D.
                        DevILLoader.ilDeleteImages(1, imageID);
                    }
                }
                else
                {
                    UnityEngine.Debug.LogWarning("Error! Cannot load image from data");
                }
            }
            else
            {
                Debug.LogError("imageData is null");
            }

            return loadedTexture;
        }

        /// <summary>
        /// Decodes only to read the size. On failure it calls failedCallback with 1 when decoding
        /// fails and with 2 when either side exceeds 8192. For example, 8192x4096 returns true,
        /// while 8193x100 reports 2 and returns false.
        /// </summary>
        public bool CheckImageResolution(byte[] imageData, UnityAction<int> failedCallback = null)
        {
            uint[] imageID = new uint[1];

            DevILLoader.ilEnable(DevILLoader.IL_ORIGIN_SET);
            DevILLoader.ilGenImages(1, imageID);
            DevILLoader.ilBindImage(imageID[0]);

            bool isLoaded = DevILLoader.ilLoadL(DevILLoader.IL_TYPE_UNKNOWN, imageData, (uint)imageData.Length);
            
            if (!isLoaded)
            {
                UnityEngine.Debug.LogWarning("Error! Cannot load image from data");
                if (failedCallback != null)
                {
                    failedCallback(1);
                }
                DevILLoader.ilDeleteImages(1, imageID);
                return false;
            }

            int imageWidth = DevILLoader.ilGetInteger(DevILLoader.IL_IMAGE_WIDTH);
            int imageHeight = DevILLoader.ilGetInteger(DevILLoader.IL_IMAGE_HEIGHT);
            // The DevIL image is freed before the range test, because only the two dimensions are
            // needed after this point.
            DevILLoader.ilDeleteImages(1, imageID);
            if (imageWidth > 8192 || imageHeight > 8192)
            {
                UnityEngine.Debug.LogWarning("Error! Texture has out of range width / height");
                if (failedCallback != null)
                {
                    failedCallback(2);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the bound DevIL image out as RGBA8, 4 bytes per pixel; for example, 1024x768
        /// needs 3,145,728 bytes and gives 786,432 Color32 values. If allocation fails, the error
        /// is logged and null is returned, which LoadImageFromData treats as no texture.
        /// </summary>
        private Color32[] GetColorDataFromCurrentImage()
        {
            Color32[] texColors = null;

            int imageWidth  = DevILLoader.ilGetInteger(DevILLoader.IL_IMAGE_WIDTH);
            int imageHeight = DevILLoader.ilGetInteger(DevILLoader.IL_IMAGE_HEIGHT);

            int memoryNeeded = imageWidth * imageHeight * 4;
            byte[] imageColorData = null;
            try
            {
                imageColorData = new byte[memoryNeeded];
            }
            catch (Exception e)
            {
                imageColorData = null;
                LogHelper.LogError(string.Format("Image byte alloc error width {0} height {1} memoryNeeded {2}",imageWidth ,imageHeight,memoryNeeded));
                LogHelper.LogError(e);
            }
            if (imageColorData != null && imageColorData.Length > 0)
            {
                // ilCopyPixels converts the copy to RGBA unsigned bytes whatever the source format
                // is; depth 1 and origin (0,0,0) take the whole 2D image.
                DevILLoader.ilCopyPixels(0, 0, 0, (uint)imageWidth, (uint)imageHeight, (uint)1, DevILLoader.IL_RGBA, DevILLoader.IL_UNSIGNED_BYTE, imageColorData);

                texColors = new Color32[imageColorData.Length / 4];

                // Each index writes only its own Color32 from its own four bytes, so chunks
                // running on different threads never touch the same element.
                Parallel.For(0, imageWidth * imageHeight, delegate (int index)
                {
                    int baseIdx = index * 4;
                    if (texColors != null && index < texColors.Length && baseIdx + 3 < imageColorData.Length)
                    {
                        texColors[index].r = imageColorData[baseIdx];
                        texColors[index].g = imageColorData[baseIdx + 1];
                        texColors[index].b = imageColorData[baseIdx + 2];
                        texColors[index].a = imageColorData[baseIdx + 3];
                    }
                });
            }

            return texColors;
        }

        /// <summary>
        /// Returns null for a null or empty path. On Windows it decodes through DevIL with mipmaps
        /// off; elsewhere it does a blocking WWW load, so textureFormat, isCompress and
        /// use32BitColor only matter on Windows.
        /// </summary>
        public Texture2D LoadTexture2D(string imageFilePath,
            bool use32BitColor = false,
            TextureFormat textureFormat = TextureFormat.RGBA32,
            bool isCompress = true)
        {
            Texture2D loadedTexture = null;

            if (!string.IsNullOrEmpty(imageFilePath))
            {
                if (PlatformUtility.IsWindows)
                {
                    loadedTexture = LoadImageFromData(GetFileBytes(imageFilePath), false, use32BitColor, textureFormat, isCompress);
                }
                else 
                {
                    if (!imageFilePath.StartsWith("file://"))
                    {
                        imageFilePath = "file://" + imageFilePath;
                    }
                    loadedTexture = WWWUtility.LoadTextureSync(imageFilePath);

                }
            }
            return loadedTexture;
        }

        private byte[] GetFileBytes(string filePath)
        {
            byte[] readedBuffer = null;
            
            if (!string.IsNullOrEmpty(filePath) && (File.Exists(filePath) || PlatformUtility.IsAndroid && File.Exists(filePath.Replace("file://", ""))))
            {
                if (PlatformUtility.IsAndroid)
                {
                    filePath = filePath.Replace("file://", "");
                }

                using (FileStream readedFile = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    try
                    {
                        readedBuffer = new byte[readedFile.Length];
                        readedFile.Read(readedBuffer, 0, readedBuffer.Length);
                    }
                    catch (Exception e)
                    {
                        readedBuffer = null;
                        LogHelper.LogError(string.Format("Image GetFile bytes error FileStream length {0} ", readedFile.Length));
                        LogHelper.LogError(e);
                    }
                }
            }

            return readedBuffer;
        }

        /// <summary>
        /// Writes the raw RGB24 bytes, with no image-format header, to path/guid/textureName,
        /// creating the folder and replacing any existing file, and returns that full path. It
        /// returns an empty string when tex is null or 0x0. For example, 256x128 gives 256*128*3 =
        /// 98,304 bytes.
        /// </summary>
        public string SaveTextureToFolder(UnityEngine.Texture tex,string path,string guid, string textureName, bool bVerticalFlip = false)
        {
            string filePathName = string.Empty;
            if (tex == null|| (tex != null&& tex.width == 0 && tex.height == 0))
            {
                return string.Empty;
            }
            // The target is RGB24, so ReadPixels from the ARGB32 render texture keeps only the
            // colour channels.
            Texture2D t = new Texture2D(tex.width, tex.height, TextureFormat.RGB24, false);
            t.wrapMode = TextureWrapMode.Clamp;
            t.filterMode = FilterMode.Bilinear;

            t = GetReadableTexture(tex, bVerticalFlip, t);
              
            string filePath = Path.Combine(path, guid); 
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            filePathName = Path.Combine(filePath, textureName);
            if (File.Exists(filePathName))
            {
                File.Delete(filePathName);
            }
            byte[] buff = t.GetRawTextureData();
            if (buff != null)
            {
                FileStream file = new FileStream(filePathName, FileMode.Create);
                BinaryWriter writer = new BinaryWriter(file);
                writer.Write(buff);
                writer.Close();
                file.Close();
            }
            // The temporary readable copy is destroyed; only the written file remains.
            GameObject.Destroy(t);

            return filePathName;
        }

        /// <summary>
        /// Makes GPU-only textures readable: it renders inputTexture into a temporary ARGB32
        /// RenderTexture, then reads it back with ReadPixels. When targetTexture is null, a new
        /// ARGB32 texture of the input size is created. RenderTexture.active is saved and restored
        /// around the call.
        /// </summary>
        public static Texture2D GetReadableTexture(Texture inputTexture, bool requiresVerticalFlip, Texture2D targetTexture)
        {
            Texture2D createdTexture = targetTexture;

            RenderTexture previous = RenderTexture.active;

            RenderTexture rt = RenderTexture.GetTemporary(inputTexture.width, inputTexture.height, 0, RenderTextureFormat.ARGB32);
            if (!requiresVerticalFlip)
            {
                Graphics.Blit(inputTexture, rt);
            }
            else
            {
                // The flip path draws with Graphics.DrawTexture under a pixel-space matrix instead
                // of Blit; the matrix is pushed and popped around the draw, and GL state is
                // invalidated afterwards.
                GL.PushMatrix();
                RenderTexture.active = rt;
                GL.LoadPixelMatrix(0f, rt.width, 0f, rt.height);

                Rect sourceRect = new Rect(0f, 0f, 1f, 1f);
                Rect destRect = new Rect(0f, -1, rt.width, rt.height);
                Graphics.DrawTexture(destRect, inputTexture, sourceRect, 0, 0, 0, 0);

                GL.PopMatrix();
                GL.InvalidateState();
            }

            if (createdTexture == null)
            {
                createdTexture = new Texture2D(inputTexture.width, inputTexture.height, TextureFormat.ARGB32, false);
            }

            // ReadPixels reads from the active render texture, so rt has to be active at this
            // point.
            RenderTexture.active = rt;

            createdTexture.ReadPixels(new Rect(0f, 0f, inputTexture.width, inputTexture.height), 0, 0, false);
            createdTexture.Apply(false, false);

            // Frees the pooled render texture and restores the previous target, so later rendering
            // is not left drawing into rt.
            RenderTexture.ReleaseTemporary(rt);
            RenderTexture.active = previous;

            return createdTexture;
        }

        /// <summary>
        /// 文件转换为Texture加入task任务
        /// </summary>
        /// <param name="fileList"></param>
        /// <param name="taskId"></param>
        /// <param name="isClear">是否把这组协程任务清空</param>
        public static void AddImage(List<string> fileList, string taskId,bool isClear ,Action OnClearTask = null, Action<int,int, Texture2D, int> OnSimpleImgLoadComplete = null, int insertIndex = -1)
        {
            // A null or empty list queues nothing and skips the clear as well.
            if (fileList == null || fileList != null && fileList.Count <= 0)
                return;

            if (isClear)
            {
                // Clearing drops everything already queued under taskId before the new loads are
                // added; OnClearTask runs after the clear.
                TaskQueue.GetTaskQueue(taskId).Clear();
                if (OnClearTask != null)
                {
                    OnClearTask();
                }
            }

            // i is the position in the full list, so empty entries leave gaps. For example, ["a",
            // "", "c"] queues loads with indices 0 and 2, each with total 3.
            for (int i = 0; i < fileList.Count; i++)
            {
                if (!string.IsNullOrEmpty(fileList[i]))
                {
                    TaskQueue.GetTaskQueue(taskId).Add(Instance.LoadImage(i, fileList.Count, fileList[i], OnSimpleImgLoadComplete, insertIndex));
                }
            }
        }

        /// <summary>
        /// Coroutine that loads a file and reports (index, total, texture, insertIndex). GIF paths
        /// skip loading and report a null texture, as do failed loads. Windows decodes
        /// synchronously through DevIL; other platforms wait on WWWUtility.LoadTexture.
        /// </summary>
        public IEnumerator LoadImage(int index, int total, string filePath,Action<int,int, Texture2D, int> callback = null, int insertIndex = -1)
        {
            Texture2D tex = null;
            if (!IsGifImage(filePath))
            {
                if (PlatformUtility.IsWindows)
                {
                    tex = LoadImageFromData(GetFileBytes(filePath), false, false, TextureFormat.RGBA32, true);
                }
                else
                {
                    if (!filePath.StartsWith("file://"))
                    {
                        filePath = "file://" + filePath;
                    }
                    yield return WWWUtility.LoadTexture(filePath, (b, t) =>
                    {
                        if (b)
                        {
                            tex = t;
                        }
                    });
                }
            }
            // Makes the callback run at least one frame after the coroutine starts, whichever path
            // was taken.
            yield return null;

            if (callback != null)
            {
                callback(index, total, tex, insertIndex);
            }
        }

        /// <summary>
        /// Compares the text after the last dot case-insensitively: "a.GIF" gives true, while
        /// "a.gif.png" and "gif" give false.
        /// </summary>
        public static bool IsGifImage(string ImageFile)
        {
            if (ImageFile.LastIndexOf('.') != -1)
            {
                string suffix = ImageFile.Substring(ImageFile.LastIndexOf('.'));
                if (suffix.ToLower() == ".gif")
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns (width, height) in pixels, or Vector2.zero when the file is missing or cannot be
        /// decoded.
        /// </summary>
        public Vector2 GetImageSize(string resPath)
        {
            Vector2 vec= Vector2.zero;
            byte[] buffer = GetFileBytes(resPath);
            uint[] imageID = new uint[1];

            DevILLoader.ilEnable(DevILLoader.IL_ORIGIN_SET);
            DevILLoader.ilGenImages(1, imageID);
            DevILLoader.ilBindImage(imageID[0]);

            // The short-circuit keeps ilLoadL from being called with a null buffer.
            bool isLoaded = buffer != null && DevILLoader.ilLoadL(DevILLoader.IL_TYPE_UNKNOWN, buffer, (uint)buffer.Length);

            if (!isLoaded)
            {
                UnityEngine.Debug.LogWarning("Error! Cannot load image from data");
                return vec;
            }

            int imageWidth = DevILLoader.ilGetInteger(DevILLoader.IL_IMAGE_WIDTH);
            int imageHeight = DevILLoader.ilGetInteger(DevILLoader.IL_IMAGE_HEIGHT);
            vec.x = imageWidth;
            vec.y = imageHeight;

            DevILLoader.ilDeleteImages(1, imageID);

            return vec;
        }
    }


    /// <summary>
    /// Runs delFor for each index: one chunk per processor goes to BeginInvoke workers, the
    /// remaining tail runs on the calling thread, and then all chunks are awaited. With from 0, to
    /// 10 and 4 processors, step is 2, so [0,2), [2,4), [4,6) and [6,8) run asynchronously and 8
    /// and 9 run on the caller. delFor must tolerate concurrent calls for different indices.
    /// </summary>
    public class Parallel
    {
        /// <summary>
        /// 并行处理,通过多线程方式并行进行处理
        /// </summary> 
        /// <param name="from">起始值</param>
        /// <param name="to">结束值</param>
        /// <param name="delFor">委托，返回类型为void</param>
        public static void For(int from, int to, DelegateFor delFor)
        {
            DelegateProcess delegateProcess = (int chunkStart, int chunkEnd) =>
            {
                for (int i = chunkStart; i < chunkEnd; i++)
                {
                    delFor(i);
                }
            };

            var processorCount = System.Environment.ProcessorCount;
            // This is integer division; with 3 items and 8 processors, step is 0, every async
            // chunk is empty, and the caller runs 0 to 2.
            var step = (to - from) / processorCount;
            var asyncResults = new System.IAsyncResult[processorCount];
            int htmp = 0;
            for (int i = 0; i < processorCount; i++)
            {
                int chunkStart = i * step;
                htmp = System.Math.Min(chunkStart + step, to);
                asyncResults[i] = delegateProcess.BeginInvoke(chunkStart, htmp, null, null);
            }

            // htmp holds the end of the last async chunk, so this loop covers the leftover
            // indices.
            for (int i = htmp; i < to; i++)
            {
                delFor(i);
            }

            // EndInvoke blocks until each chunk finishes, so all work is done before For returns.
            for (int i = 0; i < processorCount; i++)
            {
                delegateProcess.EndInvoke(asyncResults[i]);
            }
        }
    }
}
