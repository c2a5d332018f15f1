/*
 * Holds fixed extension lists for PPT, audio, video, image, photo-wall image and model files. It
 * turns them into file-dialog filter strings or into membership tests for existing files. Instance
 * lazily creates the single object behind a private constructor. Each Get...Filter method pairs a
 * label with one list through GetFilter, and each Is...File method lowercases a path's extension
 * and looks it up in one list.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

/// <summary>
/// 文件类型帮助类
/// </summary>
namespace EltaTix
{
    internal class FileExtendHelper
    {
        /// <summary>
        /// Created on the first read of Instance and reused afterwards.
        /// </summary>
        static FileExtendHelper instance = null;

        static object locker = new object();

        internal static FileExtendHelper Instance
        {
            get
            {
                // The null check is repeated inside the lock, so two threads that both saw null
                // create only one instance. The outer check skips the lock once the instance
                // exists.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new FileExtendHelper();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Entries keep the leading dot and are lowercase, which matches what Path.GetExtension
        /// plus ToLower produce in the Is...File methods.
        /// </summary>
        string[] pptExtension = new string[]
        {
            ".3dpx",
            ".ppt",
            ".pptx",
        };

        #region 音效
        /// <summary>
        /// A narrower audio list, only .mp3 and .wav, used by GetActionAudioFilter.
        /// </summary>
        readonly string[] animationAudioExtension = new string[]
              {
                  ".mp3",
                  ".wav"
              };

        /// <summary>
        /// 音效扩展
        /// </summary>
        readonly string[] audioExtension = new string[]
        {
            ".mp3",
            ".wav",
            ".wma",
            ".ape",
            ".m4a",
            ".ogg",
        };

        #endregion

        #region 视频
        /// <summary>
        /// 视频扩展
        /// </summary>
        readonly string[] videoExtension = new string[]
        {
            ".mp4",
            ".ogv",
            ".ogg",
            ".flv",
            ".mpeg",
            ".rmvb",
            ".rm",
            ".avi",
            ".mov",
            ".asf",
            ".wmv",
            ".3gp",
        };
        #endregion

        #region 图片
        /// <summary>
        /// 图片扩展
        /// </summary>
        readonly string[] imageExtension = new string[]
        {
            ".jpg",
            ".png",
            ".gif",
            ".bmp",
            ".jpeg",
        };

        /// <summary>
        /// 照片墙图片格式
        /// </summary>
        readonly string[] photowallExtension = new string[]
        {
          ".jpg",
          ".png",
          ".bmp",
          ".jpeg",
        };
        #endregion

        #region 模型
        /// <summary>
        /// 模型扩展
        /// </summary>
        readonly string[] modelExtension = new string[]
        {
            ".ab",
            ".assetbundle",
            ".dae",
            ".obj",
            ".fbx",
            ".3ds",
            ".3mf"
        };
        #endregion

        /// <summary>
        /// The constructor is private, so Instance is the only way to get an object.
        /// </summary>
        private FileExtendHelper()
        {
        }

        public string GetVideoFilter()
        {
            string result = GetFilter("视频文件", videoExtension);
            return result;
        }

        public string GetModelFilter()
        {
            string result = GetFilter("模型文件", modelExtension);
            return result;
        }

        public string GetImageFilter()
        {
            string result = GetFilter("图片文件", imageExtension);
            return result;
        }

        public string GetAudioFilter()
        {
            string result = GetFilter("音频文件", audioExtension);
            return result;
        }

        public string GetActionAudioFilter()
        {
            string result = GetFilter("音频文件", animationAudioExtension);
            return result;
        }

        public string GetPPTFileFilter()
        {
            string result = GetFilter("PPT文件", pptExtension);
            return result;
        }

        public string GetPhotoWallFilter()
        {
            // Uses the same label as GetImageFilter, but the list leaves out .gif.
            string result = GetFilter("图片文件", photowallExtension);
            return result;
        }
        /// <summary>
        /// filter字段获取
        /// </summary>
        /// <param name="description">描述</param>
        /// <param name="extensions">扩展名</param>
        /// <returns></returns>
        private string GetFilter(string description, string[] extensions)
        {
            // Null or empty extensions give an empty string, and so does any exception while the
            // string is built.
            string result = string.Empty;

            if (extensions != null && extensions.Length > 0)
            {
                try
                {
                    // The result is the label, the pattern list in parentheses, a NUL, the same
                    // pattern list again and a closing NUL. For {".mp3", ".wav"} and label L it is
                    // "L(*.mp3;*.wav)\0*.mp3;*.wav\0".
                    StringBuilder builder = new StringBuilder();

                    builder.Append(description);
                    builder.Append("(");

                    for (int i = 0; i < extensions.Length; i++)
                    {
                        builder.Append("*");
                        builder.Append(extensions[i]);

                        // A semicolon goes between patterns but not after the last one.
                        if (i != extensions.Length - 1)
                        {
                            builder.Append(';');
                        }
                    }

                    builder.Append(")");
                    builder.Append('\0');

                    for (int i = 0; i < extensions.Length; i++)
                    {
                        builder.Append("*");
                        builder.Append(extensions[i]);

                        if (i != extensions.Length - 1)
                        {
                            builder.Append(';');
                        }
                    }

                    builder.Append('\0');
                    result = builder.ToString();
                }
                catch
                {
                    result = string.Empty;
                }
            }

            return result;
        }

        #region 判断是否是合法的文件

        /// <summary>
        /// 判断文件是否为图片文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>true:是图片文件 false:非图片文件</returns>
        public bool IsImageFile(string filePath)
        {
            bool result = false;

            // A path that does not exist returns false even if its extension is listed, so these
            // checks also confirm that the file is present.
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                // GetExtension keeps the dot, so "Photo.JPG" gives ".jpg". A path with no
                // extension gives an empty string, which is in no list. Contains compares exactly,
                // so only the lowercase form matters.
                string ext = Path.GetExtension(filePath).ToLower();
                result = imageExtension.Contains(ext);
            }

            return result;
        }

        /// <summary>
        /// 判断文件是否为音频文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>true:是音频文件 false:非音频文件</returns>
        public bool IsAudioFile(string filePath)
        {
            bool result = false;

            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                string ext = Path.GetExtension(filePath).ToLower();
                result = audioExtension.Contains(ext);
            }

            return result;
        }

        /// <summary>
        /// 判断文件是否为视频文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>true:是视频文件 false:非视频文件</returns>
        public bool IsVideoFile(string filePath)
        {
            bool result = false;

            // .ogg is in both the audio and video lists, so an existing .ogg file passes both
            // IsAudioFile and IsVideoFile.
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                string ext = Path.GetExtension(filePath).ToLower();
                result = videoExtension.Contains(ext);
            }

            return result;
        }

        /// <summary>
        /// 判断文件是否为模型文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>true:是模型文件 false:非模型文件</returns>
        public bool IsModelFile(string filePath)
        {
            bool result = false;

            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                string ext = Path.GetExtension(filePath).ToLower();
                result = modelExtension.Contains(ext);
            }

            return result;
        }

        /// <summary>
        /// 判断文件是否为ppt文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>true:是ppt文件 false:非ppt文件</returns>
        public bool IsPPTFile(string filePath)
        {
            bool result = false;

            // .3dpx counts as a PPT file here, along with .ppt and .pptx.
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                string ext = Path.GetExtension(filePath).ToLower();
                result = pptExtension.Contains(ext);
            }

            return result;
        }

        #endregion
    }
}
