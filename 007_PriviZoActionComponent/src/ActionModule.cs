/*
 * Serves as the single entry point to the action system. Initialize checks the asset bundle path
 * and two directories, creates a GameObject carrying ActionManager, and builds the voice player
 * from a VoiceManager prefab in the asset bundle. Most other public methods forward to
 * ActionManager.Instance or VoicePlayerManager.Instance, and do nothing, or return null or false,
 * while that instance is null. CreateAction builds new ActionData from the default action list,
 * and the public delegate fields let the host plug in callbacks.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using DG.Tweening.Core;
using UnityEngine.Networking;
using PriviZo.ActionComponent;
using DG.Tweening.Core.Easing;
using UnityEngine.Assertions;
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 动作模块
    /// </summary>
    public class ActionModule
    {
        /// <summary>
        /// Created lazily on first Instance access. The check outside the lock skips locking once
        /// the instance exists; the check inside stops two threads that both saw null from creating
        /// two instances.
        /// </summary>
        static ActionModule instance = null;
        static object locker = new object();
        public static ActionModule Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ActionModule();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Set by Initialize once all of its path checks pass; null before that.
        /// </summary>
        public string AssetBundleAssetsPath { get; internal set; }

        public string ActionConfigFileDirPath { get; internal set; }

        public string DefaultPageActionFilePath { get; internal set; }

        public string ActionTemplateFileDirPath { get; internal set; }

        /// <summary>
        /// Host-supplied hooks; they start null and nothing in this class invokes them.
        /// </summary>
        public EventHandler<OnFadeEventArgs> OnFadeEvent = null;

        public Func<GameObject, Material> OnGetSVGImageContent = null;

        public Action<GameObject, Material> OnSetSVGImageContent = null;

        public Func<GameObject,TextEffectStyle, System.Object> OnGetBeforeEffectValue = null;

        public Func<Transform> OnGetSVGImageContentComponent = null;

        /// <summary>
        /// 获取camear的 tansform
        /// </summary>
        public Func<Transform> OnGetCameraTransformFunc = null;

        /// <summary>
        /// Private so the only instance is the one made by Instance.
        /// </summary>
        private ActionModule() { }

        /// <summary>
        /// 初始化 动作模块
        /// </summary>
        /// <param name="abAssetsPath">AB路径</param>
        /// <param name="actionConfigFileDirPath">配置文件目录</param>
        /// <param name="actionTemplateFileDirPath">模板文件目录</param>
        public void Initialize(string abAssetsPath, string actionConfigFileDirPath, string actionTemplateFileDirPath, IntPtr mainWindow)
        {
            //相关验证
            if (string.IsNullOrEmpty(abAssetsPath) || (!File.Exists(abAssetsPath) && (!PlatformUtility.IsMobile)))
            {
                // Each path must be non-empty, but the existence test is skipped on mobile
                // platforms, so there any non-empty string passes. The bundle path is checked as a
                // file and the other two as directories. Any failure returns before a property is
                // set or the ActionManager object is created.
                LogHelper.LogError("##Action Moudle LogError## abAsssetsPath is null/empty or File not exits");
                return;
            }
            if (string.IsNullOrEmpty(actionConfigFileDirPath) || (!Directory.Exists(actionConfigFileDirPath) && !PlatformUtility.IsMobile))
            {
                LogHelper.LogError("##Action Moudle LogError## actionConfigFileDirPath is null/empty or File not exits");
                return;
            }
            if (string.IsNullOrEmpty(actionTemplateFileDirPath) || (!Directory.Exists(actionTemplateFileDirPath) && !PlatformUtility.IsMobile))
            {
                LogHelper.LogError("##Action Moudle LogError## actionTemplateFileDirPath is null/empty or File not exits");
                return;
            }

            //成员赋值
            AssetBundleAssetsPath = abAssetsPath;
            ActionConfigFileDirPath = actionConfigFileDirPath;
            ActionTemplateFileDirPath = actionTemplateFileDirPath;


            //创建动作管理器对象
            GameObject gameObject = new GameObject("ActionManager");
            gameObject.AddComponent<ActionManager>();

            //初始化配音管理器
            VoicePlayerManager voiceMgr = null;
            // The bundle is loaded only to instantiate the VoiceManager prefab and is unloaded
            // again whether or not that prefab was found. If loading fails, no voice player is
            // built and only an error is logged.
            AssetBundle assetBundle = AssetBundleLoader.Instance.LoadAssetBundle(AssetBundleAssetsPath);
            if (assetBundle != null)
            {
                var voiceTempl = AssetBundleLoader.Instance.LoadObjFromAB<GameObject>(assetBundle, "VoiceManager");
                if (voiceTempl != null)
                {
                    GameObject voiceObj = GameObject.Instantiate<GameObject>(voiceTempl);
                    if (voiceObj != null)
                    {
                        // The prefab may already carry VoicePlayerManager; if not, the component
                        // is added so a voice player exists either way.
                        voiceMgr = voiceObj.GetComponent<VoicePlayerManager>();
                        if (voiceMgr == null)
                        {
                            voiceMgr = voiceObj.AddComponent<VoicePlayerManager>();
                        }
                    }
                }
                else
                {
                    LogHelper.LogError(string.Format("Action module load asset fail VoiceManager"));
                }
                AssetBundleLoader.Instance.UnloadAssetBundle(Instance.AssetBundleAssetsPath, assetBundle);
            }
            else
            {
                LogHelper.LogError(string.Format("Action module load asset fail {0}", AssetBundleAssetsPath));
            }

            // The window handle is passed only when a voice player was created.
            if (voiceMgr !=null)
            {
                voiceMgr.SetMainWindowHandler(mainWindow);
            }
        }

        /// <summary>
        /// Destroys the manager and voice player objects; any exception is caught and logged rather
        /// than propagated.
        /// </summary>
        public void Release()
        {
            try
            {
                if (ActionManager.Instance != null)
                {
                    GameObject.Destroy(ActionManager.Instance.gameObject);
                }

                if (VoicePlayerManager.Instance != null)
                {
                    GameObject.Destroy(VoicePlayerManager.Instance.gameObject);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        /// <summary>
        /// 创建 action
        /// </summary>
        /// <returns></returns>
        public ActionData CreateAction(string actionItemID, ActionTypeID actionTypeID)
        {
            // Scans the whole default list without stopping, so when several entries share the
            // numeric id the last one wins. Items that are not DefaultActionInfo are skipped.
            // Returns null when nothing matches, and itemId is set only on a match.
            List<UIListBarItemInfo> defaultActionInfoList = DefaultAction.Instance.DefaultActionInfoList;
            ActionData actionData = null;

            for (int i = 0; i < defaultActionInfoList.Count; i++)
            {
                DefaultActionInfo defaultActionInfo = defaultActionInfoList[i] as DefaultActionInfo;

                if (defaultActionInfo != null && defaultActionInfo.actionNumId == (int)actionTypeID)
                {
                    // New actions start at Normal speed with a single-click start type.
                    actionData = new ActionData()
                    {
                        groupId = defaultActionInfo.groupId,
                        actionTemplateId = defaultActionInfo.actionTemplateId,
                        speedType = ActionSpeedType.Normal,
                        startType = ActionStartType.SingleClick
                    };

                }
            }


            if (actionData != null)
            {
                actionData.itemId = actionItemID;
            }
            return actionData;
        }

        /// <summary>
        /// 播放action
        /// </summary>
        /// <param name="objActionTarget">播放动作的目标</param>
        /// <param name="actionData">动作数据</param>
        /// <param name="ignoreTypes">需要自行处理的动作（例如：渐变任务时淡入淡出需要单独处理淡化时间）</param>
        public void RunAction(GameObject objActionTarget, ActionData actionData, List<ActionEffectType> ignoreTypes = null)
        {
            // ignoreTypes is passed through unchanged; the action classes check it through
            // CheckIsContainIgnoreType and skip the effects listed there.
            if (ActionManager.Instance != null)
            {
                ActionManager.Instance.RunAction(objActionTarget, actionData, ignoreTypes);
            }
        }

        /// <summary>
        /// 动作回退
        /// </summary>
        /// <param name="objActionTarget"></param>
        /// <param name="actionData"></param>
        public void RevertAction(GameObject objActionTarget, ActionData actionData)
        {
            if (ActionManager.Instance != null)
            {
                ActionManager.Instance.RevertAction(objActionTarget, actionData);
            }
        }

        /// <summary>
        /// 动作回退
        /// </summary>
        /// <param name="objActionTarget"></param>
        public void RevertAction(GameObject objActionTarget)
        {
            if (ActionManager.Instance != null)
            {
                ActionManager.Instance.RevertAction(objActionTarget);
            }
        }

        /// <summary>
        /// 动作完成
        /// </summary>
        /// <param name="objActionTarget"></param>
        /// <param name="actionData"></param>
        public void CompeleteAction(GameObject objActionTarget, ActionData actionData, List<ActionEffectType> ignoreTypes = null)
        {
            if (ActionManager.Instance != null)
            {
                // Completion takes ignoreTypes too, so the listed effects can be left untouched
                // when the action is completed.
                ActionManager.Instance.CompeleteAction(objActionTarget, actionData, ignoreTypes);
            }
        }

        /// <summary>
        /// 获取 Action影响效果类型列表
        /// </summary>
        /// <param name="objActionTarget">Action目标</param>
        /// <returns></returns>
        public List<ActionEffectType> GetActionEffectTypes(GameObject objActionTarget, ActionData actionData)
        {
            // Null when no manager exists; otherwise whatever the manager returns.
            List<ActionEffectType> types = null;
            if (ActionManager.Instance != null)
            {
                types = ActionManager.Instance.GetActionEffectTypes(objActionTarget, actionData);
            }
            return types;
        }

        /// <summary>
        /// 同步Action数据
        /// </summary>
        /// <param name="objActionTarget"></param>
        /// <param name="actionData"></param>
        public void SyncActionData(GameObject objActionTarget, ActionData actionData)
        {
            if (ActionManager.Instance != null)
            {
                ActionManager.Instance.SyncActionData(objActionTarget, actionData);
            }
        }

        /// <summary>
        /// 指定目标的动作是否在执行
        /// </summary>
        /// <returns></returns>
        public bool IsActionPlay(GameObject objTarget, ActionData actionData)
        {
            if (ActionManager.Instance != null)
            {
                // True only when ActionManager.GetAction finds an action for this target and data;
                // false also when there is no manager.
                var action = ActionManager.Instance.GetAction(objTarget, actionData);
                return action != null;
            }
            return false;
        }

        /// <summary>
        /// 移除目标对象执行的动作
        /// </summary>
        public void RemoveAction(GameObject objActionTarget)
        {
            if (ActionManager.Instance != null)
            {
                // The three overloads select by target alone, by target and action instance, or by
                // target and ActionData; which actions are removed is decided by ActionManager.
                ActionManager.Instance.RemoveAction(objActionTarget);
            }
        }

        public void RemoveAction(GameObject objActionTarget, ActionBase action)
        {
            if (ActionManager.Instance != null)
            {
                ActionManager.Instance.RemoveAction(objActionTarget, action);
            }
        }

        public void RemoveAction(GameObject objActionTarget, ActionData actionData)
        {
            if (ActionManager.Instance != null)
            {
                ActionManager.Instance.RemoveAction(objActionTarget, actionData);
            }
        }

        public void RemoveActions()
        {
            if (ActionManager.Instance != null)
            {
                ActionManager.Instance.RemoveActions();
            }
        }

        public void StopSound()
        {
            if (VoicePlayerManager.Instance != null)
            {
                VoicePlayerManager.Instance.StopSound();
            }
        }
    }
}
