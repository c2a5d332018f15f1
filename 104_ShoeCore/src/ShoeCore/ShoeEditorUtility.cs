using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonUtility;
using JsonConfig;
using ResourceManager;
using UnityEngine;
using UniRx;

/// <summary>
/// 鞋编辑器的各种静态工具
/// </summary>
namespace ShoeCore
{
	public static class ShoeEditorUtility
	{
		public static readonly string XieXunResPath = "程序自动蒙皮版/最低/鞋楦模型整合/WomenXieXuan@model";

		public static readonly string FootResPath="CharFoots/CharFoot";
		public static readonly string XieXuanAnimPath = "程序自动蒙皮版/最低/鞋楦模型整合/WomenXieXuan@anima";

		public static readonly string MainSceneName = "Scene/Main";
		public static readonly string LoginSceneName = "Scene/Login_Scene";
		public static readonly string BindSceneName = "Scene/BindShoe";

		public static readonly string TextureErrorName="错误资源";  //请求图片失败时默认显示

		public static readonly string LocalProductSaveClassName="成品鞋";   //本地保存的文件夹名称


		public static readonly string ShoeSaveFolderBase = "ShoeProduct";

		/// <summary>
		/// The current shoe save folder name.
		/// </summary>
		public static  string CurrentShoeSaveFolderName = "NewShoe";

		/// <summary>
		/// Gets the product res path.
		/// </summary>
		/// <value>The product res path.</value>
		public static string ProductResPath
		{
			get
			{
				return string.Format("{0}/ShoeProduct", Application.streamingAssetsPath);
			}
		}

		/// <summary>
		/// Gets the material path.
		/// </summary>
		/// <value>The material path.</value>
		public static string MaterialPath
		{
			get
			{
				return string.Format("{0}/Material/", Application.streamingAssetsPath);
			}
		}

		/// <summary>
		/// Gets the current shoe json save path.
		/// </summary>
		/// <value>The current shoe json save path.</value>
		public static string CurrentShoeJsonSavePath
		{
			get
			{
				return string.Format("{0}/{1}/{2}/ShoeSaveJson.json", Application.streamingAssetsPath,ShoeSaveFolderBase,CurrentShoeSaveFolderName);
			}
		}

		/// <summary>
		/// Gets the current shoe thumbnail path.
		/// </summary>
		/// <value>The current shoe thumbnail path.</value>
		public static string CurrentShoeThumbnailPath
		{
			get
			{
				return string.Format("{0}/{1}/{2}/ShoeSaveTexture.png", Application.streamingAssetsPath,ShoeSaveFolderBase,CurrentShoeSaveFolderName);
			}
		}

		/// <summary>
		/// Gets the custom texture save path.
		/// </summary>
		/// <value>The custom texture save path.</value>
		public static string CustomTextureSavePath
		{
			get
			{
				return string.Format("{0}/{1}/", Application.streamingAssetsPath,"CustomImages");
			}
		}

		/// <summary>
		/// Exsist the bind data.
		/// </summary>
		/// <returns><c>true</c>, if bind data was exsisted, <c>false</c> otherwise.</returns>
		public static bool ExsistBindData(string partName)
		{
			var path = string.Format("{0}/{1}/{2}", Application.streamingAssetsPath, "ShoeEditor/BindDatas", CommonUtility.CommonUtility.RemoveCloneString(partName));
            // A part with no bind data folder is reported as absent rather than throwing from
            // GetFiles.
            if (!Directory.Exists(path)) return false;
            var names = Directory.GetFiles(path).Select(x =>
            {
                string name = Path.GetFileNameWithoutExtension(x);
                // Drops the last 8 characters of each file name, so a file name shorter than 8
                // characters makes Remove throw.
                return name.Remove(name.Length - 8, 8);
            });
            // Compares against partName with the clone suffix removed, as the folder path does.
            var hasName = names.FirstOrDefault(x => x == CommonUtility.CommonUtility.RemoveCloneString(partName));
            return hasName != null;
		}

		/// <summary>
		/// Exsists the shoe bind data.
		/// </summary>
		/// <returns><c>true</c>, if shoe bind data was exsisted, <c>false</c> otherwise.</returns>
		/// <param name="ShoeName">Shoe name.</param>
		public static bool ExsistShoeBindData(string ShoeName)
		{
			// Takes element [0] of GetLastSplit on each folder name, so only the part that split
			// yields first is compared with ShoeName.
			var names = Directory.GetDirectories(string.Format("{0}/{1}/", Application.streamingAssetsPath, "ShoeEditor/BindDatas")).Select(x => CommonUtility.CommonUtility.GetLastSplit(Path.GetFileNameWithoutExtension (x),'_')[0]);
			var hasName = names.FirstOrDefault(x => x == ShoeName);
			return hasName != null;
		}

		/// <summary>
		/// Finds the 'gameObject' by name.
		/// </summary>
		/// <returns>The game object by name.</returns>
		/// <param name="name">Name.</param>
		public static object FindGameObjectByName(string name)
		{
			return LocalResRepository.FindGameObjectByName(name);
		}

		/// <summary>
		/// Gets the one res by identifier as asynchronous.
		/// </summary>
		/// <returns>The one res by identifier as asynchronous.</returns>
		/// <param name="resId">Res identifier.</param>
		/// <param name="type">Type.</param>
		public static IObservable<object> GetOneResAsObserable(string resId,int type)
		{
			// Loaders are built lazily on first call and kept for later calls; the list order is
			// the index space for type.
			if (loaders.IsNullOrEmpty())
			{
				LocalLoader localLoader = new LocalLoader(new LocalDefaultSettings());
				CommonLoader commonLoader = new CommonLoader(new CommonDefaultSettings());
				PersonalLoader personalLoader = new PersonalLoader(new PersonalLoaderSettings());

				// Order matters: type 0 is local, 1 is common, 2 is personal; any other type makes
				// the indexer throw.
				loaders = new List<ILoader>()
				{
					localLoader, commonLoader, personalLoader
				};
			}
			return loaders[type].OnNextOneResById(resId);
		}

		/// <summary>
		/// Finds the 'gameObject' Canvas
		/// </summary>
		/// <returns>The canvas.</returns>
		public static GameObject FindCanvas()
		{
		    
		    // The canvas is cached after the first lookup, so a scene reload that destroys it
		    // yields a destroyed object on later calls.
		    if (Canvas == null)
            {
                var canvases = GameObject.FindGameObjectsWithTag("MainCanvas");
                // Only logs; with no tagged object, First() on the next line still throws.
                if (canvases == null || canvases.Length == 0)
                {
                    Debug.LogError("场景不存在MainCanvas！");
                }
                    
                Canvas = canvases.First();
            }
            return Canvas;
        }

		/// <summary>
		/// Changes to NDRconfig.
		/// </summary>
		/// <returns>The to NDRConfig.</returns>
		/// <param name="packConfig">Pack config.</param>
		public static NDRConfig ChangeToNDRConfig(this PackageConfig packConfig)
		{
		    // Copies packaging settings field by field; a field added to either config must be
		    // mapped here too.
		    NDRConfig ndrConfig = new NDRConfig();
            ndrConfig.LoginEnvironment = packConfig.LoginEnvironment;
		    ndrConfig.ResStatus = packConfig.ResStatus;
            ndrConfig.ModelRootID = packConfig.ModelRootID;
            // The field names differ between the two configs, e.g. ShoeEdiorID goes to EdiorID.
            ndrConfig.EdiorID = packConfig.ShoeEdiorID;
            ndrConfig.PartsID = packConfig.ShoePartsID;
            ndrConfig.ProductsID = packConfig.ShoeProductsID;
            ndrConfig.MaterialCateID = packConfig.MaterialCateID;
            ndrConfig.TextureCateID = packConfig.TextureCateID;
            ndrConfig.CustomTextureID = packConfig.CustomTextureID;
             ndrConfig.DecoratorID = packConfig.DecoratorID;
            return ndrConfig;
        }

        private static List<ILoader> loaders;
        private static GameObject Canvas = null;
    }
}
