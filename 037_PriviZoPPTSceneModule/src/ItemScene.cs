/*
 * Loads and saves one scene's data as SceneInfo.json inside a given folder. Parse reads the file
 * through JsonHelper.ParseConfig and wraps it in ItemSceneData, and Save writes that wrapper's
 * live JObject back to the same file name through JsonHelper.SaveConfig.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace PriviZo.PPTSceneModule
{
    public class ItemScene 
	{
	    /// <summary>
	    /// 场景数据
	    /// </summary>
	    public ItemSceneData ItemSceneData { get; private set; }
	    
	    /// <summary>
	    /// 资源文件目录物体
	    /// </summary>
	    public GameObject ItemSceneGObj { get; set; }
	    
		/// <summary>
		/// 组件无需gameobject对象
		/// </summary>
		public Dictionary<string,GameObject> PartSceneGObjDict { get; } = new Dictionary<string, GameObject>();
		
		/// <summary>
		/// 场景ID
		/// </summary>
		public string SceneID { get; set; }

		/// <summary>
		/// 保存文件
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public bool Save(string path)
		{
			if(string.IsNullOrEmpty(path))
				return false;
			
			string sceneFileFullName = Path.Combine(path, "SceneInfo.json");
			// When no data has been loaded, null reaches SaveConfig, which returns false without
			// touching the disk.
			return JsonHelper.SaveConfig(ItemSceneData?.GetJObject(), sceneFileFullName);
		}

		/// <summary>
		/// 加载文件
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
	    public bool Parse(string path)
	    {
		    if(string.IsNullOrEmpty(path))
			    return false;
		    
		    string sceneFileFullName = Path.Combine(path, "SceneInfo.json");
		    JObject jObject = JsonHelper.ParseConfig(sceneFileFullName);
		    // A missing or unreadable file leaves any previously loaded ItemSceneData in place.
		    if (jObject != null)
		    {
			    ItemSceneData = new ItemSceneData(jObject);
		    }
		    
		    if(ItemSceneData != null && string.IsNullOrEmpty(ItemSceneData.Id))
		    {
			    // The folder name becomes the Id: "Scenes/Lobby" gives "Lobby", but a trailing
			    // separator gives an empty string.
			    ItemSceneData.Id = Path.GetFileNameWithoutExtension(path);
		    }
		    
		    // This is also true when this load failed but an earlier one succeeded.
		    return ItemSceneData!=null;
	    }
	}
}
