/*
 * Maps each PhotoWallShowType to the class that animates it and creates style objects on demand.
 * InitData scans this assembly for types carrying PWAnimStyleAttribute; GetPhotoWallAnimStyle then
 * creates a new instance on each call. The singleton is created lazily with double-checked
 * locking.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using _3DPPT_IMAGE;

namespace PhotoWallAnimStyle
{
	public class PWAnimCommon
	{
		/// <summary>
		/// Marking the field volatile, together with the lock, ensures the double-checked creation
		/// publishes a fully built instance to other threads.
		/// </summary>
		private static volatile PWAnimCommon instance;
		private static readonly object instanceLock = new object();
		private PWAnimCommon()
		{ }
		public static PWAnimCommon Instance
		{
			get
			{
				if (instance == null)
				{
					lock (instanceLock)
					{
						if (instance == null)
						{
							instance = new PWAnimCommon();
						}
					}

				}
				return instance;
			}

		}

		//动画样式映射字典
		public Dictionary<PhotoWallShowType, Type> PWAnimStyleDic = new Dictionary<PhotoWallShowType, Type>();
		public void InitData()
		{
			Assembly assemblyInfo = typeof(PWAnimCommon).Assembly;
			Type[] type = assemblyInfo.GetTypes();
			for (int i = 0; i < type.Length; i++)
			{
				Type t = type[i];
				object[] attrs = t.GetCustomAttributes(typeof(PWAnimStyleAttribute), false);
				if (attrs == null || attrs.Length == 0)
				{
					continue;
				}
				// The check above guarantees at least one attribute, so index 0 exists. When two
				// types share a key, the first one met in the scan wins and later ones are
				// skipped.
				object styleAttribute = t.GetCustomAttributes(typeof(PWAnimStyleAttribute), true)[0];
				PhotoWallShowType key = ((PWAnimStyleAttribute)styleAttribute).typeExtend;
				if (!PWAnimStyleDic.ContainsKey(key))
				{
					PWAnimStyleDic.Add(key, t);
				}
			}
		}
		public IPhotoWallAnimStyle GetPhotoWallAnimStyle(PhotoWallShowType photoWallShowType)
		{
			IPhotoWallAnimStyle sprite_style = null;
			if (PWAnimStyleDic.ContainsKey(photoWallShowType))
			{
				// Each call returns a separate object with its own state. The result is null when
				// the key is unknown or the type does not implement IPhotoWallAnimStyle.
				var obj = Activator.CreateInstance(PWAnimStyleDic[photoWallShowType]);
				sprite_style = obj as IPhotoWallAnimStyle;
			}
			return sprite_style;
		}
		/// <summary>
		/// This is a static delegate field that style classes invoke directly; PWAnimExtend raises
		/// it half a second after laying out a wall.
		/// </summary>
		public static EventHandler<PhotoWallEventArgs> UpdateRender;
	}
}
