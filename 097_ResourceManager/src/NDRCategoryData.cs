/*
 * Holds one category's identity, its parent and child links by index, and the resource records
 * loaded for it.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonUtility;

/// <summary>
/// 分类
/// </summary>
namespace ResourceManager
{
    /// <summary>
    /// 存储从nd下载的需要加载的资源 
    /// </summary>
    public class NDRCategoryData
    {
        public int index;       //当前索引
        public string name;     //分类名称
        public string nd_Code;  //公式编码
        public int parentIndex;  //父节点索引
        /// <summary>
        /// Set from the size of the list reply, including when that reply is empty.
        /// </summary>
        public int resCount;
        public List<ResRecord> listResCache = new List<ResRecord>();

        public List<int> childIndex = new List<int>();    //子节点索引

        public NDRCategoryData(int Index, int ParentIndex, string Name, string NDCode)
        {
            this.index = Index;
            this.parentIndex = ParentIndex;
            this.name = Name;
            this.nd_Code = NDCode;
        }

        public void AddChild(int Index)
        {
            childIndex.Add(Index);
        }

        /// <summary>
        /// Used when only the category code is known; index and parentIndex keep their default of 0
        /// and both lists start empty.
        /// </summary>
        public NDRCategoryData(string NDCode)
        {
            this.nd_Code = NDCode;
        }
    }
}
