/*
 * Turns parsed transition entries into a playing Timeline transition. The public StartEffect keeps
 * entries of the CustomizedTransition kind and passes each one to the private StartEffect. That
 * method loads the effect prefab and its binding targets from the timeline asset bundle and builds
 * the binding array with the main camera in slot 0. It then hands the director found in the prefab
 * to TimelineTransitionControl.Play. Skip, pause and resume forward straight to
 * TimelineTransitionControl.
 */
using System;
using System.Collections.Generic;
using ND3DPPTCommon;
using UnityEngine;
using UnityEngine.Playables;
using Object = UnityEngine.Object;

namespace SylaTec
{
    /// <summary>
    /// Timeline转场播放控制
    /// </summary>
    class TimelineTransitionManager
    {
        private static object locker = new object();

        private static TimelineTransitionManager _instantce;

        /// <summary>
        /// Lazily created singleton; the second null check inside the lock keeps two threads from
        /// both creating an instance.
        /// </summary>
        public static TimelineTransitionManager Instance
        {
            get
            {
                if (_instantce == null)
                {
                    lock (locker)
                    {
                        if (_instantce == null)
                        {
                            _instantce = new TimelineTransitionManager();
                        }
                    }
                }

                return _instantce;
            }
        }

        private TimelineTransitionManager()
        {
        }

        ~TimelineTransitionManager()
        {
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {

        }


        /// <summary>
        /// 释放
        /// </summary>
        public void Release()
        {

        }

        /// <summary>
        /// 开始场景切换特效
        /// </summary>
        /// <param name="sceneCustomizedTransition">Timeline特效数据</param>
        public void StartEffect(List<SceneCustomizedTransition> sceneCustomizedTransition)
        {          
            // A null or empty list does nothing. Each matching entry goes through
            // TimelineTransitionControl.Play, which stops whatever was playing first, so when
            // several entries match only the last one is left playing.
            if (sceneCustomizedTransition != null && sceneCustomizedTransition.Count > 0)
            {              
                foreach (SceneCustomizedTransition sctt in sceneCustomizedTransition)
                {
                    if (sctt.TransitionType.Equals(CustomizedTransitionType.CustomizedTransition))
                    {
                        //播放时间线转场
                        StartEffect(sctt);
                    }
                }                
            }
        }

        /// <summary>
        /// 跳过转场过程
        /// </summary>
        public void SkipTimelineTransition()
        {
            TimelineTransitionControl.Instance.Skip();
        }


        /// <summary>
        /// 暂停转场过程
        /// </summary>
        public void PauseTimelineTransition()
        {
            TimelineTransitionControl.Instance.Pause();
        }

        /// <summary>
        /// 继续转场过程
        /// </summary>
        public void ResumeTimelineTransition()
        {
            TimelineTransitionControl.Instance.Resume();
        }

        /// <summary>
        /// 开始Timeline特效
        /// </summary>
        /// <param name="sceneCustomizedTransition">Timeline特效数据</param>
        /// <param name="isLoop">特效本身是否循环播放</param>
        private void StartEffect(SceneCustomizedTransition sceneCustomizedTransition, bool isLoop = false)
        {
            // A null entry only logs an error.
            if (sceneCustomizedTransition != null)
            {
                // Load time is measured in real time since startup and logged together with the
                // resource path.
                float loadTimeStart = Time.realtimeSinceStartup;
                GameObject go = AssetBundleLoader.Instance.LoadGObjFromAB(SceneTransitionCustomizedDataManager.Instance.TimelineAssetBundle, sceneCustomizedTransition.ResPath, true);
                LogHelper.Log(null, GetType().Name, "StartEffect", "ResPath: " + sceneCustomizedTransition.ResPath, Time.realtimeSinceStartup - loadTimeStart);

                //该Timeline特效绑定的额外Gameobject
                Dictionary<string, GameObject> bindingGOs = new Dictionary<string, GameObject>();

                //ppt场景绑定到Timeline里面（Timeline应用3DPPT时钟）
                GameObject[] bindingObjects = new GameObject[sceneCustomizedTransition.TargetObjDatas.Length + 1];

                //绑定ppt整个场景
                CameraManager.MainCamera.gameObject.AddComponent<Animator>();
                // bindingObjects has one slot for the camera plus one per target record. The
                // camera gets an Animator so it passes Play's Animator/AudioSource check and is
                // bound to the first output that has a source object.
                bindingObjects[0] = CameraManager.MainCamera.gameObject;

                //绑定其它游戏对象
                foreach (TimelineTransitionBindingObjData bindingData in sceneCustomizedTransition.TargetObjDatas)
                {
                    // Targets are keyed by name, so a name listed twice is loaded once and the
                    // same object fills every slot that names it. A failed load stores null, so
                    // later records with that name log the error again.
                    if (!bindingGOs.ContainsKey(bindingData.TargetObject))
                    {
                        GameObject tempGO = AssetBundleLoader.Instance.LoadGObjFromAB(SceneTransitionCustomizedDataManager.Instance.TimelineAssetBundle, bindingData.TargetObject, true);
                        bindingGOs.Add(bindingData.TargetObject, tempGO);

                        if (tempGO != null)
                        {
                            // Objects marked TargetObjectUnderCamera are parented under the main
                            // camera, so their transforms move with it.
                            if (bindingData.TargetObjectUnderCamera)
                            {
                                tempGO.transform.SetParent(CameraManager.MainCamera.transform);
                            }

                            tempGO.SetActive(true);

                            // TargetBindingIndex chooses the slot. Values from 1 to the record
                            // count fill target slots, 0 would replace the camera, and a larger
                            // value throws and ends StartEffect. Slots that no record names stay
                            // null and are bound to null in Play.
                            bindingObjects[bindingData.TargetBindingIndex] = tempGO;
                        }
                        else
                        {
                            UnityEngine.Debug.LogError("# CS:TransitionPlayControl | Func:StartTimelineTransition | Info: targetGameobject  is null #");
                        }
                    }
                    else//该对象已经在Timeline中绑定过
                    {
                        GameObject TimelineToBindGo = null;
                        if (bindingGOs.TryGetValue(bindingData.TargetObject, out TimelineToBindGo))
                        {
                            if (TimelineToBindGo != null)
                            {
                                if (bindingData.TargetObjectUnderCamera)
                                {
                                    TimelineToBindGo.transform.SetParent(CameraManager.MainCamera.transform);
                                }

                                TimelineToBindGo.SetActive(true);

                                bindingObjects[bindingData.TargetBindingIndex] = TimelineToBindGo;
                            }
                            else
                            {
                                UnityEngine.Debug.LogError("# CS:TransitionPlayControl | Func:StartTimelineTransition | Info: targetGameobject  is null #");
                            }

                        }
                    }
                }

                // Without a loaded prefab nothing plays, though the camera Animator and any loaded
                // targets were already set up above.
                if (go != null)
                {
                    go.SetActive(true);

                    // If the prefab has no PlayableDirector, Play receives null and only stops the
                    // current transition.
                    PlayableDirector playableDirector = go.GetComponentInChildren<PlayableDirector>();
                    TimelineTransitionControl.Instance.Play(playableDirector, bindingObjects, sceneCustomizedTransition.Speed, isLoop);
                }
                else
                {
                    UnityEngine.Debug.LogError("# CS:TransitionPlayControl | Func:StartTimelineTransition | Info: Timeline transition StartEffect error playableDirector is null # ");
                }

            }
            else
            {
                UnityEngine.Debug.LogError("# CS:TransitionPlayControl | Func:StartTimelineTransition | Info: sceneCustomizedTransition is null #");
            }
        }


    }


}
