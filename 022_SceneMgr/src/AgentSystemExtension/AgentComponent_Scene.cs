/*
 * Exposes scene operations to Lua as attribute-marked methods on an agent component. Most methods
 * take the owner GameObject (Owner.agentObj) and resolve it through FindHostScene to the RootNode
 * that hosts it. Node creation, lookup, replacement, deletion and visibility then run against that
 * root. Scene loading goes through SceneManager.Instance instead, using either the shared
 * DefaultScene or a newly created scene. All loads are asynchronous, and the caller's callback
 * runs from the Load completion lambda without checking isSuccess. The methods that call
 * FindHostScene throw when the owner is missing or has no SceneNodeTagComponent.
 */
namespace AgentSystemExtension
{

    using AgentSystem;
    using System;
    using UnityEngine;
    using SceneMgr;
    using NLua;
    using AgentAttributeInCSharp;
    /// <summary>
    /// Scene组件：封装Scene的操作与查询能力
    /// </summary>
    public class AgentComponent_Scene : AgentComponentBase
    {
        /// <summary>
        /// 获得本SceneNode的ID
        /// </summary>
        /// <returns> SceneNode's ID </returns>
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public string GetInstId()
        {
            // The descriptor is looked up by the owner GameObject. An owner that SceneManager does
            // not know yields an empty string rather than an exception.
            SceneNodeDescriptor descriptor = SceneManager.Instance.FindSceneNode(Owner.agentObj);
            if (descriptor == null)
            {
                return string.Empty;
            }
            else { return descriptor.Guid; }
           
        }
        /// <summary>
        /// 获得本SceneNode的类型
        /// </summary>
        /// <returns> SceneNode's type </returns>
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public string GetSceneNodeType()
        {
            // Relies on FindSceneNode finding the owner, then converts the node's SceneNodeType
            // enum to a string through SceneUtil.
            return SceneUtil.SceneNodeType2String(SceneManager.Instance.FindSceneNode(Owner.agentObj).Type);
        }
        /// <summary> 以默认模式加载一个新的场景N.
        /// 一个Runtime中的N个场景完全隔离（不同的场景中的物体不能建立层级关系）
        /// </summary>
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public void LoadScene(string resid, Action action)
        {
            // Creates the default scene on first use so the Load call below always has a target.
            if (SceneManager.Instance.DefaultScene == null)
            {
                SceneManager.Instance.CreateScene(true);
            }

            // Always loads into DefaultScene with LoadMode.Default. The lambda ignores both scene
            // and isSuccess, so action runs whenever Load reports completion, including failed
            // loads.
            SceneManager.Instance.DefaultScene.Load(resid, LoadMode.Default, (scene, isSuccess) =>
            {
                action?.Invoke();
            }, null);
        }

        /// <summary> 以指定模式加载一个新的场景N.
        /// 一个Runtime中的N个场景完全隔离（不同的场景中的物体不能建立层级关系）
        /// </summary>
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public void LoadScene(string resid, string loadmode, Action action = null)
        {
            // The mode string is mapped by SceneUtil.String2LoadModel. Each call creates a fresh
            // scene, so calling twice with the same resid gives two separate, isolated scenes
            // rather than a reload.
            LoadMode model = SceneUtil.String2LoadModel(loadmode);
            Scene scene = SceneManager.Instance.CreateScene(true);
            scene.Load(resid, model, (scene1, isSuccess) =>
            {
                action?.Invoke();
            }, null);
        }

        /// <summary> 加载指定模式的默认场景.
        /// 一个Runtime中只有一个DefaultScene。
        ///  提供该接口的目的是为了兼容我们以前的情况。
        /// 所有场景节点不挂在某个场景中时，就应用
        /// </summary>
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public void LoadDefaultScene(string resid, string loadmode, Action action = null)
        {
            // Unlike LoadScene(resid, action), this does not create DefaultScene, so the default
            // scene must already exist before this call.
            LoadMode model = SceneUtil.String2LoadModel(loadmode);
            SceneManager.Instance.DefaultScene.Load(resid, model, (scene1, isSuccess) =>
            {
                action?.Invoke();
            }, null);
        }

        /// <summary>
        /// SceneManager场景管理扩展，修改场景的模式，与文件相关.
        /// </summary>
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public void ChangeSceneMode(string sceneID, string loadmode)
        {
            LoadMode model = SceneUtil.String2LoadModel(loadmode);
            // Only the Mode of an existing scene found by sceneID changes here; nothing is
            // reloaded by this call.
            SceneManager.Instance.GetScene(sceneID).Mode = model;

        }

        /// <summary>
        /// 设置本节点的父亲Scene。
        /// 结果：设置本节点的父亲scene，该操作不会影响父子关系，但是只有当父子关系是关联的，使用场景管理才会正确
        /// 本接口的用处是：为了方便场景管理的获取，当找到一个parentSceneID是，通过该ID，找到相应的任意节点，再调 GetScene(targetSceneNode)，就能获得最终的parentScene
        /// </summary>
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public void SetParent(string insId)
        {

            // Parent and child must share the owner's host root: the parent is looked up by insId
            // inside that root, and the child is the owner's own node. SetHierarchy takes the
            // parent's GameObject (RealObject) together with the child node.
            RootNode parentScene = FindHostScene(Owner.agentObj);
            SceneNode parent = parentScene.GetSceneNode(insId);
            SceneNode child = SceneUtil.GetSceneNode(Owner.agentObj);
            parentScene.SetHierarchy(parent.RealObject, child);



        }
        /// <summary>
        ///SceneNode’n移除
        ///结果：移除SceneNode’n，接触了关联关系的实例n，被销毁在内存中
        /// </summary>
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public void RemoveSceneNode(string insId)
        {
            // Deletion is scoped to the owner's host root, so a guid from another scene is looked
            // up in the wrong root. DeleteSceneNode below runs the same two steps.
            RootNode parentScene = FindHostScene(Owner.agentObj);
            parentScene.DeleteSceneNode(insId);

        }

        /// <summary>
        /// 创建一个指定类型的SceneNode. 创建的SceneNode会在RuntimeScene中根据当前加载模式创建,SceneNode是异步创建.
        /// SceneNode 是属于哪个RuntimeScene 中，应该要设置一个静态接口供使用者来随意选择无
        /// </summary>
        /// <param name="buildParam"> SceneNode 对应的资源配置信息,加载到SceneNode 上自动创建GameObject,如果不是要创建GameObject 也可以直接传空短字符串. </param>
        /// /// <param name="type"> 要创建的SceneNode 类型 </param>
        /// /// <param name="action"> 创建之后返回创建SceneNode 对应的guid </param>回掉中返回字符串
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public void CreateSceneNode(string buildParam, string type, Action<string> action)
        {

            // The new node is created in the owner's host scene and loaded with that scene's
            // current mode, so created nodes follow the host's load mode.
            RootNode hostScene = FindHostScene(Owner.agentObj);

            SceneNodeType sceneType = SceneUtil.String2SceneNodeType(type);

            SceneNode sceneNode = hostScene.CreateSceneNode(sceneType);
            // The Guid reaches action only after the asynchronous load completes, and it is passed
            // even when isSuccess is false.
            sceneNode.Load(buildParam, hostScene.mode, (node, isSuccess) =>
            {
                action?.Invoke(node.Guid);
            }, null);



        }
        /// <summary>
        /// 创建一个指定类型的SceneNode. 创建的SceneNode会在RuntimeScene中根据当前加载模式创建,SceneNode是异步创建.
        /// SceneNode 是属于哪个RuntimeScene 中，应该要设置一个静态接口供使用者来随意选择无
        /// </summary>
        /// <param name="parentGuid"> SceneNode 要挂载的父类ID </param>
        /// <param name="buildParam"> SceneNode 对应的资源配置信息,加载到SceneNode 上自动创建GameObject,如果不是要创建GameObject 也可以直接传空短字符串. </param>
        /// /// <param name="type"> 要创建的SceneNode 类型 </param>
        /// /// <param name="action"> 创建之后返回创建SceneNode 对应的guid </param> 回掉中返回字符串
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public void CreateSceneNode(string parentGuid, string buildParam, string type, Action<string> action)
        {

            RootNode hostScene = FindHostScene(Owner.agentObj);
            // The parent is resolved in the same host root before the load starts, so the lambda
            // below captures it.
            SceneNode parent = hostScene.GetSceneNode(parentGuid);
            SceneNodeType sceneType = SceneUtil.String2SceneNodeType(type);
            SceneNode sceneNode = hostScene.CreateSceneNode(sceneType);
            sceneNode.Load(buildParam, hostScene.mode, (node, isSuccess) =>
            {
                // action runs before the node is attached under the parent, so code inside the
                // callback still sees the new node unparented.
                action?.Invoke(node.Guid);
                hostScene.SetHierarchy(parent.RealObject, node);

            }, null);

        }

        /// <summary>
        /// 获取SceneNode上绑定的组件中的luatable
        /// </summary>
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public LuaTable GetLuaTableByGuid(string guid)
        {
            LuaTable table = null;
            GameObject go = null;
            // A guid with no node and a node without a RealObject both end in the same error log
            // and a null result.
            SceneNode node = FindHostScene(Owner.agentObj).GetSceneNode(guid);
            if (node != null)
                go = node.RealObject;
            if(go == null)
            {
                Debug.LogErrorFormat("GUID {0} GetLuaTableByGuid ERROR: NO THIS NODE",guid);
                return null;
            }
                

            // The table comes from the agent bound to the node's GameObject. A GameObject with no
            // bound agent logs an error and returns null.
            var agent = global::AgentSystem.AgentSystem.singleton.manager.GetAgentByObj(go);

            if (agent != null)
                table = agent.insTable;
            else
                Debug.LogErrorFormat("GUID {0} GetLuaTableByGuid ERROR: NO BIND AGENT IN THIS NODE", guid);

            return table;
        }
        /// <summary> 用指定的达人替换当前的数据达人（模板instance）
        /// SceneManager存储达人数据是，会有一个ID和管理达人数据的值对（一个实例），VC开发的时候，将数据包中的对象，替换成数据包资源中的对象，
        /// </summary>
        /// <param name="buildParam"> SceneNode 对应的资源配置信息,加载到SceneNode 上自动创建GameObject,如果不是要创建GameObject 也可以直接传空短字符串. </param>
        /// /// <param name="type"> 要创建的SceneNode 类型 </param>
        /// /// <param name="action"> 创建之后返回创建SceneNode 对应的guid </param> 回掉中返回字符串
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public void ReplaceSceneNode(string buildParam, string type, Action<string> action)
        {
            // Replaces the owner's own node: its Guid is passed to hostScene.ReplaceSceneNode,
            // which returns the node that takes its place.
            SceneNode current = SceneUtil.GetSceneNode(Owner.agentObj);//通过GameObject对象获得场景的信息
            RootNode hostScene = FindHostScene(Owner.agentObj);//查找当前场景

            SceneNodeType sceneType = SceneUtil.String2SceneNodeType(type);
            SceneNode newSceneNode = hostScene.ReplaceSceneNode(current.Guid, sceneType);

            // When the replacement returns null, nothing is loaded and action is never called.
            if (newSceneNode != null)
            {
                newSceneNode.Load(buildParam, hostScene.mode, (node, isSuccess) =>
                {
                    action?.Invoke(node.Guid);
                }, null);
            }

        }

        /// <summary>
        /// 根据场景管理中表单的的guid替换这个数据包的达人
        /// </summary>
        /// <param name="instId"> Guid 用该ID,利用下层接口获得该 Guid 对应的Json格式串,用该对象替换本身的对象 </param>
        /// <param name="action"> 创建之后返回创建SceneNode 对应的guid </param> 回掉中返回字符串
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public void ReplaceSceneNodeT(string instId, string buildParam, string type, Action<string> action)
        {
            // Same flow as ReplaceSceneNode, except the node to replace is named by instId instead
            // of being the owner's own node.
            RootNode hostScene = FindHostScene(Owner.agentObj);

            SceneNodeType sceneType = SceneUtil.String2SceneNodeType(type);
            SceneNode newSceneNode = hostScene.ReplaceSceneNode(instId, sceneType);

            if (newSceneNode != null)
            {
                newSceneNode.Load(buildParam, hostScene.mode, (node, isSuccess) =>
                {
                    action?.Invoke(node.Guid);
                }, null);
            }

        }
        /// <summary>
        /// 加载场景信息 （已过时）
        /// </summary>
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public string LoadSceneData(string key)
        {
            // Reads the value stored under key through the host root's GetInfo.
            return FindHostScene(Owner.agentObj).GetInfo(key);
        }
        /// <summary>
        ///SceneNode’n注销:将与n相关联的SceneNodeDescriptor资源释放
        /// </summary>
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public void DeleteSceneNode(string guid)
        {
            RootNode parentScene = FindHostScene(Owner.agentObj);
            parentScene.DeleteSceneNode(guid);

        }

        /// <summary>
        /// 场景管理中的表单显示
        /// </summary>
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public void Show(string guid)
        {
            SceneNode node = FindHostScene(Owner.agentObj).GetSceneNode(guid);
            // An unknown guid only logs a warning and returns. A found node is shown by activating
            // its RealObject.
            if (node == null) { SceneMgr.Logger.LogWarning(string.Format("SceneNode {0} Not Found!", guid)); return; }
            node.RealObject.SetActive(true);
        }

        /// <summary>
        /// 场景管理中的表单隐藏显示
        /// </summary>
        /// <param name="guid"> 要隐藏的SceneNode 的ID </param>
        [AgentAttributeInCSharp.AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.Public, FuncNetPro = FUNCNETPRO.LOCALAPI)]
        public void Hide(string guid)
        {
            SceneNode node = FindHostScene(Owner.agentObj).GetSceneNode(guid);
            // Mirrors Show but deactivates the GameObject.
            if (node == null) { SceneMgr.Logger.LogWarning(string.Format("SceneNode {0} Not Found!", guid)); return; }
            node.RealObject.SetActive(false);
        }

        /// <summary>
        /// 找到对应的场景（主辅）
        /// </summary>
        RootNode FindHostScene(GameObject agentOwner)
        {
            // Throws a plain Exception in three cases: the owner is null or untagged, the tag
            // holds no SceneNode, or a non-root node has no RootSceneNode.
            if (agentOwner == null || agentOwner.GetComponent<SceneNodeTagComponent>() == null)
            {
                throw new Exception("agentOwner is Null , or is not SceneNode !");
            }

            SceneNode sceneNode = agentOwner.GetComponent<SceneNodeTagComponent>().SceneNode;
            if (sceneNode == null) { throw new Exception("SceneNode is Null !"); }
            // A RootNode is its own host, and any other node resolves to its RootSceneNode.
            if (sceneNode is RootNode) { return sceneNode as RootNode; }
            RootNode rootSceneNode = sceneNode.RootSceneNode;
            if (rootSceneNode == null) { throw new Exception("RootSceneNode is Null"); }
            return rootSceneNode;
        }


    }
}
