/*
 * Turns element data into scene nodes and reads back how each node was built, through one shared
 * instance. Load either takes a ready BaseInstance passed as data, or splits a "tag|payload" build
 * string and asks the IElementFactory registered in the Autofac container under that tag to create
 * the instance. In both cases the completion callback attaches a SceneNodeDataComponent that holds
 * the tag, payload, data, instance and resource ids, and InvokeEvent then reports the result.
 * GetBuildParam and GetDependResourceIDs read that component back, so they only return content for
 * objects that Load has finished.
 */
using System;
using PriviZo.DataProvider.BaseData;
using UnityEngine;
using CustomTypeInterface;
using CalsaVoCommon;
using Autofac;
using System.Collections.Generic;

namespace CalsaVo
{
    /// <summary>
    /// 文件转换成3DPPT 场景中的节点
    /// </summary>
    public class CalsaVo : ICustomTypeFactory
    {
        /// <summary>
        /// 单例
        /// Double-Checked Locking
        /// </summary>
        public static CalsaVo Instance
        {
            get{
                // The first null check skips the lock once the instance exists; the second, inside
                // the lock, stops two threads that both saw null from each constructing an object.
                if(instance == null)
                {
                    lock(locker)
                    {
                        if(instance == null)
                        {
                            instance = new CalsaVo ();
                        }
                    }
                }
                return instance;
            }
        }
        private static CalsaVo instance = null;
        private static object locker = new object();

        /// <summary>
        /// For this tag and strPPTPage, Load creates no GameObject beforehand and uses the created
        /// instance's Root as the node.
        /// </summary>
        private string strPPTFile = "PPTFile";
        private string strPPTPage = "PPTPage";
        /// <summary>
        /// Private, so callers can only get the object through Instance.
        /// </summary>
        private CalsaVo()
        {
        }

        /// <summary>
        /// 得到轮播配置参数:elementTag|instance
        /// </summary>
        /// <returns>The build parameter.</returns>
        /// <param name="obj">Object.</param>
        public string GetBuildParam(GameObject obj)
        {
            // Stays empty when obj is null, has no component, has an empty tag or serialises to an
            // empty string; a thrown exception is logged and also yields empty.
            var ret = string.Empty;
            try {
                if(obj != null)
                {
                    var component = obj.GetComponent<SceneNodeDataComponent>();
                    if(component != null)
                    {
                        var dataTag = string.Empty;
                        if(!string.IsNullOrEmpty(component.DataTag))
                        {
                            dataTag = component.DataTag;
                        }
                        if(!string.IsNullOrEmpty(dataTag))
                        {
                            // The elapsed time is only used for the log line below.
                            var time_000 = Time.realtimeSinceStartup;
                            var param2 = PriviZo.DataProvider.DataConvert.DataConvertUtility.ConvertInstanceToJsonString(component.Data);
                            LogHelper.Log(string.Format("GetBuildParam Build instance to string Param {0} time {1}", component.Data.GetType(), Time.realtimeSinceStartup - time_000));
                            if(!string.IsNullOrEmpty(param2))
                            {
                                // A tag "X" with JSON "{...}" gives "X|{...}", the same shape that
                                // Load's string path splits at the first '|'.
                                ret = dataTag + "|" + param2;
                            }
                        }
                    }
                }

            } catch (Exception ex) {
                LogHelper.LogError(ex);
            }
            return ret;
        }

        /// <summary>
        /// 得到某个对象的资源id信息
        /// </summary>
        /// <returns>The depend resource I ds.</returns>
        /// <param name="go">Go.</param>
        public List<string>  GetDependResourceIDs(GameObject go)
        {
            List<string> ret = null;
            try {
                if(go != null)
                {
                    var component = go.GetComponent<SceneNodeDataComponent>();
                    if(component != null)
                    {
                        if(component.DataResList != null)
                        {
                            // This is the component's own list, not a copy, so a caller that
                            // modifies it changes the component's data.
                            ret = component.DataResList;
                        }
                    }
                }
            } catch (Exception ex) {
                LogHelper.LogError(ex);
            }
            // Falls back to a new empty list so callers never receive null, even after an
            // exception.
            if(ret == null)
            {
                ret = new List<string>();
            }
            return ret;
        }

        /// <summary>
        /// The result is delivered only through loadFinished, from inside the creation callback;
        /// the catch below only logs and does not invoke loadFinished.
        /// </summary>
        public void Load(string buildParam, Action<bool, GameObject> loadFinished, Action<float> loadProgress, object data)
        {
            GameObject gameobject = null;
            try {
                var dataTag = string.Empty;
                var dataString = string.Empty;
                BaseData baseData = null;
                BaseInstance baseInstance = null;
                // With a BaseInstance as data, buildParam is used whole as the tag without
                // splitting on '|', and dataString stays empty.
                if(data != null && data is BaseInstance)
                {
                    dataTag = buildParam;
                    var instance = data as BaseInstance;
                    baseData = instance.Data;
                    baseInstance = instance;
                    //创建GameObject,设置组件参数
                    if(buildParam != strPPTFile && buildParam != strPPTPage) //特殊处理,电子文档/电子相册 取消挂接物体
                    {
                        gameobject = new GameObject();
                        // The callback captures gameobject, so the component is added to the same
                        // object that was passed to Create.
                        instance.Create(gameobject, ()=>{
                            AddSceneNodeData(gameobject, dataTag, dataString, baseData, baseInstance);

                            InvokeEvent(gameobject, loadFinished, loadProgress);
                        });
                    }else
                    {
                        // Null is passed instead of a new GameObject, and the node is only known
                        // once Root is read inside the callback.
                        instance.Create(null, ()=>{
                            //Create3DPPTPage返回自身
                            gameobject = instance.Root;

                            AddSceneNodeData(gameobject, dataTag, dataString, baseData, baseInstance);

                            InvokeEvent(gameobject, loadFinished, loadProgress);
                        });
                    }

                }else if(!string.IsNullOrEmpty(buildParam))
                {//兼容老版本
                    // For "Tag|a|b" the index is 3, giving dataTag "Tag" and dataString "a|b"; any
                    // later '|' stays in the payload.
                    var index = buildParam.IndexOf("|");
                    // With no '|' or no factory registered under the tag, failure is reported
                    // through loadFinished(false, null).
                    if(index >= 0)
                    {
                        dataTag = buildParam.Substring(0, index);//默认dataTag为第一个参数
                        dataString = buildParam.Substring(index + 1);

                        BaseInstance instance = null;
                        if(DependencyInjection.Container.IsRegisteredWithKey<IElementFactory>(dataTag))
                        {
                            var time_000 = Time.realtimeSinceStartup;

                            // A factory is resolved for each load by its tag key.
                            var create = DependencyInjection.Container.ResolveKeyed<IElementFactory>(dataTag);
                            //创建GameObject,设置组件参数
                            gameobject = (dataTag == strPPTFile || dataTag == strPPTPage) ? null : new GameObject();//特殊处理,电子文档/电子相册 取消挂接物体
                            create.Create(dataString, gameobject, (BaseInstance _instance)=>{
                                instance = _instance;
                                // If the factory yields a null instance, no component is added;
                                // the PPT tags then report failure with a null object, while other
                                // tags still report their empty new GameObject as success.
                                if(instance != null)
                                {
                                    LogHelper.Log(string.Format("Load instance {0} compeleted time {1}", instance.GetType(), Time.realtimeSinceStartup - time_000));
                                    //Create3DPPTPage
                                    if(gameobject == null)
                                    {
                                        gameobject = instance.Root;
                                    }
                                    baseData = instance.Data;
                                    baseInstance = instance;
                                    AddSceneNodeData(gameobject, dataTag, dataString, baseData, baseInstance);
                                }

                                InvokeEvent(gameobject, loadFinished, loadProgress);
                            });
                        }else
                        {
                            InvokeEvent(null, loadFinished, loadProgress);
                        }
                    }else
                    {
                        InvokeEvent(null, loadFinished, loadProgress);
                    }
                }else
                {
                    // Neither a BaseInstance nor a build string was given, so failure is reported.
                    gameobject = null;
                    InvokeEvent(gameobject, loadFinished, loadProgress);
                }
            } catch (Exception ex) {
                LogHelper.LogError(ex);
            }
        }

        /// <summary>
        /// Does nothing for a null object. Resource ids come from the IResourceElement registered
        /// under the tag if one exists, otherwise only the data's ResFile is recorded.
        /// </summary>
        private void AddSceneNodeData(GameObject gameobject, string dataTag, string dataString, BaseData baseData, BaseInstance baseInstance)
        {
            if(gameobject != null)
            {
                var node = gameobject.AddComponent<SceneNodeDataComponent>();
                node.DataTag =  dataTag;
                node.DataString = dataString;
                node.Data = baseData;

                node.Instance = baseInstance;

                if(baseData != null)
                {
                    if(DependencyInjection.Container.IsRegisteredWithKey<IResourceElement>(dataTag))
                    {
                        var resEle = DependencyInjection.Container.ResolveKeyed<IResourceElement>(dataTag);
                        var resList = resEle.GetElementRes(baseData);
                        if(resList != null && resList.Count > 0)
                        {
                            // AddRange does not remove duplicates; only the ResFile branch checks
                            // Contains before adding.
                            node.DataResList.AddRange(resList);
                        }
                    }else
                    {
                        if(!string.IsNullOrEmpty(baseData.ResFile))
                        {
                            if(!node.DataResList.Contains(baseData.ResFile))
                            {
                                node.DataResList.Add(baseData.ResFile);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Progress is reported as 1 directly before completion, and success means only that
        /// gameobject is non-null. Each callback has its own try, so a throwing progress handler
        /// still lets loadFinished run.
        /// </summary>
        private void InvokeEvent(GameObject gameobject, Action<bool, GameObject> loadFinished, Action<float> loadProgress)
        {
            if(loadProgress != null)
            {
                try {
                    loadProgress(1);
                } catch (Exception ex) {
                    LogHelper.LogError(ex);
                }
            }
            if(loadFinished != null)
            {
                try {
                    loadFinished(gameobject != null, gameobject);
                } catch (Exception ex) {
                    LogHelper.LogError(ex);
                }
            }
        }

    }
}
