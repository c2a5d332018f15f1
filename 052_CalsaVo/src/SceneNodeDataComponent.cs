/*
 * Unity component that stores what a scene node was built from: the factory tag, the serialised
 * payload, the data object, the created instance and the resource ids. CalsaVo.Load fills it once
 * creation completes, and GetBuildParam and GetDependResourceIDs read it back.
 */
using UnityEngine;
using PriviZo.DataProvider.BaseData;
using System.Collections.Generic;

namespace CalsaVo
{
    /// <summary>
    /// 保存场景节点所需的初始化参数
    /// </summary>
    public class SceneNodeDataComponent : MonoBehaviour
    {
        /// <summary>
        /// 创建的Instance实例的序列化数据
        /// </summary>
        /// <value>The data string.</value>
        public string DataString{ get{return dataString;}set{dataString = value;}}
        private string dataString = string.Empty;

        /// <summary>
        /// 标记创建物体使用的构造器类型
        /// </summary>
        /// <value>The type of the creater.</value>
        public string DataTag { get{return dataTag;}set{dataTag = value;} }
        private string dataTag = string.Empty;

        public BaseData Data{ get{return data;}set{data = value;}}
        private BaseData data = null;

        public BaseInstance Instance{ get{return instance;}set{instance = value;}}
        private BaseInstance instance = null;

        public List<string> DataResList{ get{return dataResList;}set{dataResList = value;}}
        /// <summary>
        /// Starts empty so entries can be added without a null check; the setter can replace it
        /// with null, which GetDependResourceIDs returns as an empty list.
        /// </summary>
        private List<string> dataResList = new List<string>();
    }
}
