/*
 * Reads a JSON config into ABGuid and a list of per-scene transition entries, and reports success
 * only when at least one scene entry was read. ParseConfigData walks "Datas" as an array of
 * scenes, each with an "Index" and a "Transitions" array. Every transition becomes a
 * SceneCustomizedTransition holding its enum kinds, resource path, speed and, when present, an
 * array of binding-target records. Any exception during parsing is logged and makes the result
 * false.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SylaTec
{
    /// <summary>
    /// TimelineTransition配置文件
    /// </summary>
    public class TimelineTransitionConfig : BaseConfigItem
    {

        /// <summary>
        /// Timeline特效包的Guid
        /// </summary>
        public string ABGuid = string.Empty;

        //场景切换自定义数据
        public List<SceneTransitionCustomizedData> SceneTransitionCustomizedDatas = new List<SceneTransitionCustomizedData>();
       
        /// <summary>
        /// 解析配置
        /// </summary>
        /// <param name="json">配置文件内容</param>
        /// <returns></returns>
        protected override bool ParseConfigData(string json)
        {
            // Stays false on every early exit; only the count check at the end sets it to true, so
            // a thrown exception reports failure even when some scenes were already added to the
            // list.
            bool isSuccess = false;

            if (string.IsNullOrEmpty(json))
            {
                LogHelper.LogError(string.Format("{0} ParseConfigData Error: json is null", GetType()));

                return isSuccess;
            }

            try
            {
                //解析json字符串
                JObject jObject = JObject.Parse(json);

                if (jObject != null)
                {
                    JToken jToken = null;

                    //AssetBundleGuid
                    if (jObject.TryGetValue("AssetBundleGuid", out jToken))
                    {
                        // "AssetBundleGuid" is optional; without it ABGuid keeps the value it
                        // already had.
                        ABGuid = jToken.Value<string>();
                    }

                    //Datas
                    if (jObject.TryGetValue("Datas", out jToken))
                    {
                        // Enumerating the token yields its children, so "Datas" is read as a list
                        // of scene objects; each one becomes an entry appended to
                        // SceneTransitionCustomizedDatas, which is not cleared first.
                        JToken[] datas = jToken.ToArray<JToken>();

                        for (int i = 0; i < datas.Length; i++)
                        {
                            SceneTransitionCustomizedData singlePageTransitionDatas = new SceneTransitionCustomizedData();

                            //场景Index
                            singlePageTransitionDatas.Index = datas[i].Value<int>("Index");

                            //转场数据列表
                            JToken[] transitions = datas[i].Value<JToken>("Transitions").ToArray<JToken>();

                            List<SceneCustomizedTransition> sceneCustomizedTransitions = new List<SceneCustomizedTransition>();
                            for (int j = 0; j < transitions.Length; j++)
                            {
                                // Kind, AnimationType and ResType are read as plain integers and
                                // cast straight to their enums, so the JSON numbers have to match
                                // the enum values; Res and Speed are copied as read.
                                SceneCustomizedTransition singleTransition = new SceneCustomizedTransition();

                                // The cast requires every transition to be a JSON object; anything
                                // else throws and ends the whole parse through the catch below.
                                JObject itemSceneTransitionCus = (JObject)transitions[j];

                                //Transition类型
                                singleTransition.TransitionType = (CustomizedTransitionType)transitions[j].Value<int>("Kind");

                                //特效动画类型
                                singleTransition.AnimationType = (CustomizedTransitionAnimationType)transitions[j].Value<int>("AnimationType");

                                //特效资源类型
                                singleTransition.ResType = (CustomizedTransitionResType)transitions[j].Value<int>("ResType");

                                //特效资源路径
                                singleTransition.ResPath = transitions[j].Value<string>("Res");

                                //特效播放速度
                                singleTransition.Speed = transitions[j].Value<float>("Speed");

                                //Timeline特效转场绑定的对象
                                JToken tokenTargetObjDatas = null;
                                // "TargetObjectDatas" is optional; when it is absent,
                                // TargetObjDatas is not assigned here.
                                if (itemSceneTransitionCus.TryGetValue("TargetObjectDatas", out tokenTargetObjDatas))
                                {
                                    JToken[] jTargetObjDatas = tokenTargetObjDatas.ToArray<JToken>();

                                    if (jTargetObjDatas != null)
                                    {
                                        // Records keep their JSON order in this array, but the
                                        // slot each target takes at play time comes from its
                                        // TragetObjectIndex value, not from this position.
                                        TimelineTransitionBindingObjData[] TargetObjDatas = new TimelineTransitionBindingObjData[jTargetObjDatas.Length];

                                        for (int k = 0; k < jTargetObjDatas.Length; k++)
                                        {
                                            TimelineTransitionBindingObjData bdd = new TimelineTransitionBindingObjData();

                                            // Keys are matched literally, so config files must use
                                            // exactly "TragetObjectName",
                                            // "TargetObjectUnderCamera" and "TragetObjectIndex".
                                            bdd.TargetObject = tokenTargetObjDatas[k].Value<string>("TragetObjectName");

                                            bdd.TargetObjectUnderCamera = tokenTargetObjDatas[k].Value<bool>("TargetObjectUnderCamera"); ;

                                            bdd.TargetBindingIndex = tokenTargetObjDatas[k].Value<int>("TragetObjectIndex");

                                            TargetObjDatas[k] = bdd;
                                        }

                                        singleTransition.TargetObjDatas = TargetObjDatas;
                                    }
                                }

                                sceneCustomizedTransitions.Add(singleTransition);
                            }

                            singlePageTransitionDatas.Transitions = sceneCustomizedTransitions;

                            this.SceneTransitionCustomizedDatas.Add(singlePageTransitionDatas);
                        }
                    }                    
                }

                //数据是否有效
                if (this.SceneTransitionCustomizedDatas != null && this.SceneTransitionCustomizedDatas.Count > 0)
                {                    
                    // Success needs at least one scene entry, so a config with only
                    // "AssetBundleGuid", or with an empty "Datas" array, still returns false.
                    isSuccess = true;
                }
            }
            catch (Exception ex)
            {
                // The error message carries the concrete type name and the exception, and the
                // method then returns false.
                LogHelper.LogError(string.Format("{0} ParseConfig Error: {1}", GetType(), ex));
            }

            return isSuccess;
        }
    }
}
