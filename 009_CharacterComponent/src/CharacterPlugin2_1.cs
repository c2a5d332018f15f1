/*
 * Wraps the 2.1 avatar module. Initialize starts it and retries on failure, EditRoleLoad builds a
 * character scene node from a resource id, and DeleteCharacter and Release remove nodes listed in
 * CharacterDownload2_1.scenNodes from the static scene. State lives in static fields, so every
 * caller shares one callback, one retry budget and one scene. scene must be assigned before
 * DeleteCharacter is called.
 */
using UnityEngine;
using HDAvatarEditer;
using System;
using GarreLor;
using SceneMgr;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace CharacterComponent
{
    public class CharacterPlugin2_1
    {
        private static Stopwatch watch = new Stopwatch();
        private static bool _initDone = false;
        /// <summary>
        /// Static and never reset by Initialize. With 3, the module is tried three times: the first
        /// two failures leave 2 and 1 and retry, and the third leaves 0 and reports false.
        /// </summary>
        private static int retryCount = 3;
        /// <summary>
        /// Each Initialize call replaces this, so only the latest caller hears the result.
        /// </summary>
        private static Action<bool> CALLBACK;

        public static SceneMgr.Scene scene;

        /// <summary>
        /// The callback reports the result once InitModule finishes, after any retries.
        /// </summary>
        public static void Initialize(Action<bool> callback = null)
        {
            CALLBACK = callback;
            HDAvatarEditer.HDAvartarModule.HDModuleHandle.InitModule(new InitModuleFinished(OnInitModuleFinished),
                "Realistic", 0, false, true, true, ResourePipline.UMA, NDREnv.NDRSDK, null, true);
        }

        private static void OnInitModuleFinished(bool isSucess, string error)
        {
            if (!isSucess)
            {
                LogHelper.LogError("初始化角色模块失败，剩余重试次数 " + retryCount + " 次");

                // The log shows the count from before this decrement.
                --retryCount;
                if (retryCount > 0)
                {
                    HDAvartarModule.HDModuleHandle.InitModule(new InitModuleFinished(OnInitModuleFinished),
                        "Realistic", 0, false, true, true, ResourePipline.UMA, NDREnv.NDRSDK, null, true);

                }
                else if (CALLBACK != null)
                {
                    CALLBACK(false);
                }
            }
            else
            {
                LogHelper.Log("初始化角色模块成功");
                if (CALLBACK != null)
                {
                    CALLBACK(true);
                }
            }
        }

        /// <summary>
        /// 删除角色
        /// </summary>
        /// <param name="go"></param>
        public static void DeleteCharacter(GameObject go)
        {
            // Removing an entry shifts the later ones down by one, so i is stepped back to revisit
            // the same index.
            for (int i = 0; i < CharacterDownload2_1.scenNodes.Count; i++)
            {
                GameObject node = CharacterDownload2_1.scenNodes[i];
                if (node != null)
                {
                    // Matches go itself or anything beneath it; a matched node whose parent is
                    // named "EditorRole" takes that parent with it.
                    if (node.transform.IsChildOf(go.transform) || node == go)
                    {
                        if (node.transform.parent.gameObject.name.Equals("EditorRole"))
                        {
                            scene.DeleteSceneNode(node.transform.parent.gameObject);
                        }
                        scene.DeleteSceneNode(node);
                        CharacterDownload2_1.scenNodes.Remove(node); 
                        i--;
                    }
                }
            }
        }

        public static void Release()
        {
            // Nothing happens without a scene or tracked nodes. Otherwise each node that has a
            // parent is deleted together with that parent, and then the scene is unloaded.
            if (scene != null && CharacterDownload2_1.scenNodes.Count > 0)
            {
                for (int i = 0; i < CharacterDownload2_1.scenNodes.Count; i++)
                {
                    GameObject node = CharacterDownload2_1.scenNodes[i];
                    if (node != null && node.transform.parent != null)
                    {
                        scene.DeleteSceneNode(node.transform.parent.gameObject);
                        scene.DeleteSceneNode(node);
                    }
                }
                scene.Unload();
            }
        }
        				
        /// <summary>
        /// 建模接口（资源中心2.1版的建模接口）
        /// </summary>
        /// <param name="buildParam">建模参数（资源中心2.1指的是上传的模型的“资源id”）</param>
        /// <param name="loadFinished">建模结果回调</param>
        /// <param name="loadProgress">进度回调</param>
        /// <param name="data">附加数据（未使用）</param>
        public static void EditRoleLoad(string buildParam, Action<bool, GameObject> loadFinished, Action<float> loadProgress, object data = null)
        {
            // loadFinished runs once: on creation success, or when progress reaches 1 if it has not
            // run yet. On failure it runs only through the progress path, and only if a node came back.
            watch.Reset();
            watch.Start();
            SceneNodeDescriptor sceneNode = null;
            bool success = false;
            bool reported = false;
            // Each call creates its own scene; the static scene field is not set here.
            SceneMgr.Scene newScene = SceneManager.Instance.CreateScene(false);
            newScene.CreateSceneNode(buildParam, SceneNodeType.Character, (node, isSuccess) =>
            {
                // sceneNode and success are shared with the progress callback, which reports
                // whatever this callback last stored. If progress reaches 1 before this runs,
                // sceneNode is still null and nothing is reported at that point.
                sceneNode = node;
                success = isSuccess;
                if (success && !reported)
                {
                    reported = true;
                    if (loadFinished != null)
                        loadFinished(success, sceneNode.RealObject);
                }

            }, (x) =>
            {
                if (x.Progress >= 1)
                {
                    if (sceneNode != null && !reported)
                    {
                        reported = true;
                        if(loadFinished!=null)
                        loadFinished(success, sceneNode.RealObject);
                    }
                }
                // Progress is forwarded on every update, including the one that may have just
                // reported completion.
                if (loadProgress != null)
                {
                    loadProgress(x.Progress);
                }
            });
        }

        public static void Speak(GameObject obj, AudioClip clip)
        {
            if (obj == null)
            {
                return;
            }
        }

        public void ChangeFace(GameObject obj)
        {
            if (obj == null)
            {
                return;
            }
        }
    }
}
