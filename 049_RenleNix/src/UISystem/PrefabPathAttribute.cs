/*
 * Stores a prefab path with everything from its last dot removed, and then one leading slash. For
 * example, "/UI/Main.prefab" becomes "UI/Main". A null value leaves PrefabPath null.
 */
using System;

namespace RenleNix.UISystem
{
    /// <summary>
    /// UI资源文件存放位置
    /// </summary>
    [Obsolete("该特性已废弃,请使用UIResource进行资源创建")]
    public class PrefabPathAttribute : Attribute
	{
		public string PrefabPath { get; protected set; }

		public PrefabPathAttribute(string value)
		{
			if (null == value)
			{
				return;
			}

			int nDotPos = value.LastIndexOf(".");
			if (-1 == nDotPos)
			{
				PrefabPath = value;
			}
			else
			{
				PrefabPath = value.Substring(0, nDotPos);
			}
			
			if (PrefabPath.IndexOf("/") == 0)
			{
				PrefabPath = PrefabPath.Substring(1);
			}
		}

	}
}
