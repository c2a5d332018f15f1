/*
 * Helpers for scene nodes. They convert between resource-type strings and SceneNodeType, and
 * between LoadMode and its name. They check GUID strings and map GameObjects back to their
 * SceneNode through SceneNodeTagComponent. They also wrap nodes in descriptor objects. The lookups
 * climb the Transform hierarchy to the nearest tagged object, then read that tag's weak reference.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
namespace SceneMgr
{
    static class SceneUtil
    {
        #region 类型转换
        /// <summary>
        /// 将ResType转换成SceneNodeType
        /// </summary>
        /// <param name="resType">ResType</param>
        /// <returns>对应SceneNodeType</returns>
        internal static SceneNodeType String2SceneNodeType(string resType)
        {
            // Matching is exact and case-sensitive, so "model" gives Unknown. Several aliases
            // share one type. The mapping is not a round trip with SceneNodeType2String:
            // "ROLE_CONFIG_FILE" gives Character, which converts back to "AVATAR".
            switch (resType)
            {

                case "MODEL":
                    return SceneNodeType.Model;
                case "ROLE_CONFIG_FILE":
                case "AVATAR":
                    return SceneNodeType.Character;
                case "EARTH_SURFACE":
                case "UNITYSCENE":
                    return SceneNodeType.UnityScene;
                // Each of these six strings maps to Link3DP, whose reverse string is "LINK3DP".
                case "_3DP":
                case "_3DPRoot":
                case "EBOOK_PAGE":
                case "KNOWLEDGE_CARD_TEMPLATE":
                case "KNOWLEDGE_CARD_CELL":
                case "LINK3DP":
                    return SceneNodeType.Link3DP;
                case "CAMERA":
                    return SceneNodeType.Camera;
                case "GUI":
                    return SceneNodeType.GUI;
                case "EFFECT_CONFIG_FILE":
                    return SceneNodeType.Effect;
                case "SKELETAL_MODEL":
                case "SKELETALMODEL":
                    return SceneNodeType.SkeletalModel;
                case "EMPTY":
                    return SceneNodeType.Empty;
                case "_3DPPT":
                case "3DPPT":
                    return SceneNodeType._3DPPT;
                case "VOXEL":
                    return SceneNodeType.VoxelTerrain;
                case "COPY3DP":
                    return SceneNodeType.Copy3DP;
                case "ANIMAL_CONFIG_FILE":
                case "ANIMAL":
                    return SceneNodeType.Animal;
                case "DYNAMIC_WEATHER_CONFIG_FILE":
                case "ENVIRONMENT":
                    return SceneNodeType.Environment;
                // "EFFECT" maps to Partical, not Effect; only "EFFECT_CONFIG_FILE" gives Effect.
                case "PARTICAL":
                case "EFFECT":
                    return SceneNodeType.Partical;
                case "Panorama":
                    return SceneNodeType.Panorama;
                case "MultiPrecisionModel":
                    return SceneNodeType.MultiPrecisionModel;
                case "MultiPrecisionScene":
                    return SceneNodeType.MultiPrecisionScene;
                case "Shoe":
                    return SceneNodeType.Shoe;
                case "PDF":
                    return SceneNodeType.PDF;
                case "PostEffect":
                    return SceneNodeType.PostEffect;
                case "EPub":
                    return SceneNodeType.EPub;
                case "Module":
                    return SceneNodeType.Module;
                case "Instance":
                    return SceneNodeType.Instance;
                case "PartScene":
                    return SceneNodeType.PartScene;
                case "LightMap":
                    return SceneNodeType.LightMap;
                default:
                    return SceneNodeType.Unknown;

            }
        }
        /// <summary>
        /// 将SceneNodeType类型转换成ResType
        /// </summary>
        /// <param name="type">SceneNodeType</param>
        /// <returns>对应ResType</returns>
        internal static string SceneNodeType2String(SceneNodeType type)
        {
            // Returns one canonical string per type. Unknown and any undefined value give
            // "UNKNOWN", which String2SceneNodeType in turn maps back to Unknown.
            switch (type)
            {
                case SceneNodeType.Model:
                    return "MODEL";
                case SceneNodeType.Character:
                    return "AVATAR";
                case SceneNodeType.UnityScene:
                    return "UNITYSCENE";
                case SceneNodeType.Link3DP:
                    return "LINK3DP";
                case SceneNodeType.Copy3DP:
                    return "COPY3DP";
                case SceneNodeType.Camera:
                    return "CAMERA";
                case SceneNodeType.GUI:
                    return "GUI";
                case SceneNodeType.Effect:
                    return "EFFECT_CONFIG_FILE";
                case SceneNodeType.SkeletalModel:
                    return "SKELETALMODEL";
                case SceneNodeType.Empty:
                    return "EMPTY";
                case SceneNodeType._3DPPT:
                    return "3DPPT";
                case SceneNodeType.VoxelTerrain:
                    return "VOXEL";
                case SceneNodeType.Animal:
                    return "ANIMAL";
                case SceneNodeType.Environment:
                    return "ENVIRONMENT";
                case SceneNodeType.Partical:
                    return "PARTICAL";
                case SceneNodeType.Panorama:
                    return "Panorama";
                case SceneNodeType.MultiPrecisionModel:
                    return "MultiPrecisionModel";
                case SceneNodeType.MultiPrecisionScene:
                    return "MultiPrecisionScene";
                case SceneNodeType.Shoe:
                    return "Shoe";
                case SceneNodeType.PDF:
                    return "PDF";
                case SceneNodeType.PostEffect:
                    return "PostEffect";
                case SceneNodeType.EPub:
                    return "EPub";
                case SceneNodeType.Module:
                    return "Module";
                case SceneNodeType.Instance:
                    return "Instance";
                case SceneNodeType.PartScene:
                    return "PartScene";
                case SceneNodeType.LightMap:
                    return "LightMap";
                default:
                    return "UNKNOWN";
            }
        }
        #endregion
        #region 常用方法
        /// <summary>
        /// 检测guid字符串是否有效
        /// </summary>
        /// <param name="resID">guid字符串</param>
        /// <returns>true，有效；false，无效</returns>
        internal static bool IsValidGuid(string resID)
        {
            // Null or empty strings are rejected before the regex runs.
            if (string.IsNullOrEmpty(resID))
                return false;

            // Accepts only 32 hex digits in 8-4-4-4-12 groups joined by hyphens, in either case.
            // Braced or hyphen-less forms fail.
            Match match = Regex.Match(resID, @"^[0-9a-f]{8}(-[0-9a-f]{4}){3}-[0-9a-f]{12}$", RegexOptions.IgnoreCase);

            return match.Success;
        }
        /// <summary>
        /// 通过GameObject查找SceneObject的根节点
        /// </summary>
        /// <param name="obj">查询起始节点</param>
        /// <returns>返回起始节点的根节点,起始节点不隶属于ANY Scene,返回Null</returns>
        internal static GameObject FindSceneObject(GameObject obj)
        {
            // obj must not be null, because its transform is read before any check.
            Transform node = obj.transform;

            // Starts at obj itself, so a tagged obj returns itself; otherwise climbs parents until
            // a SceneNodeTagComponent is found or the root is passed.
            while (node != null && node.GetComponent<SceneNodeTagComponent>() == null)
            {
                node = node.parent;
            }

            if (node == null)
            {
                Logger.LogWarning(string.Format("{0} Can't be found in ANY Scene!", obj.name));
                return null;
            }
            return node.gameObject;

        }
        /// <summary>
        /// 通过GameObject查找Node
        /// </summary>
        /// <param name="obj">查找起始节点</param>
        /// <returns>返回SceneObject根节点对应的Node,起始节点不隶属于ANY Scene,返回Null</returns>
        internal static SceneNode FindSceneNode(GameObject obj)
        {
            // Uses the nearest tagged ancestor, so a child deep inside a loaded model resolves to
            // the model's node.
            GameObject node = FindSceneObject(obj);

            if (node != null)
            {
                // Can still return null when the tag's weak reference has been collected.
                return node.GetComponent<SceneNodeTagComponent>().SceneNode;
            }
            return null;
        }
        /// <summary>
        /// 从GameObject中提取SceneNodeTagComponent并返回对应的Node
        /// </summary>
        /// <param name="go">包含SceneNodeTagComponent tag的GameObject</param>
        /// <returns>Node为空，返回null</returns>
        internal static SceneNode GetSceneNode(GameObject go)
        {
            // Checks only go itself, not its parents, unlike FindSceneNode.
            SceneNodeTagComponent tag = go.GetComponent<SceneNodeTagComponent>();
            if (tag != null)
            {
                return tag.SceneNode;
            }

            return null;
        }
        /// <summary>
        /// 从WeakReference中获取SceneNode
        /// </summary>
        /// <param name="sceneNode">封装的弱引用对象</param>
        /// <returns>目标SceneNode引用，若引用无效返回null</returns>
        internal static SceneNode GetSceneNode(WeakReference sceneNode)
        {
            // Returns null when the reference is null or collected, or when its target is not a
            // SceneNode.
            if (sceneNode != null && sceneNode.IsAlive)
                return sceneNode.Target as SceneNode;
            else return null;
        }
        
        /// <summary>
        /// 将SceneNode对象封装成SceneNodeDescriptor或SceneDescriptor对象
        /// </summary>
        /// <param name="sceneNode">SceneNode对象，需要被封装</param>
        /// <returns>封装的SceneNodeDescriptor或SceneDescriptor对象</returns>
        internal static SceneNodeDescriptor SceneNode2Descriptor(SceneNode sceneNode)
        {
            if (sceneNode == null)
                return null;
            // Only a RootNode of type Link3DP gets the SceneDescriptor wrapper. Any other node,
            // including a RootNode of another type, gets a plain SceneNodeDescriptor.
            if (sceneNode is RootNode && sceneNode.Type == SceneNodeType.Link3DP)
                return new SceneDescriptor(sceneNode as RootNode);
            else
                return new SceneNodeDescriptor(sceneNode);
        }
        #endregion
        #region 加载模式转换

        /// <summary>
        /// Returns null for a value outside the two defined members.
        /// </summary>
        internal static string LoadMode2String(LoadMode mode)
        {
            switch (mode)
            {
                case LoadMode.Default:
                    return "Default";
                case LoadMode.Memory:
                    return "Memory";
                default:
                    return null;
            }
        }

        internal static LoadMode String2LoadModel(string mode)
        {
            // A null or unknown string, or one in a different case such as "memory", is logged and
            // falls back to Default.
            switch (mode)
            {
                case "Default": return LoadMode.Default;
                case "Memory": return LoadMode.Memory;
                default:
                    Debug.Log(string.Format("the LoadMode:{0} is unkonwn,return Default", mode));
                    return LoadMode.Default;
            }
        }

        #endregion

        /// <summary>
        /// 如果为null输出“The SceneNode is null”
        /// </summary>
        internal static void RequireNotNull(this SceneNode value)
        {
            // Only logs; it does not throw, so the caller carries on with the null value.
            if (value == null)
                Logger.Log("The SceneNode is null");
        }
    }
}
