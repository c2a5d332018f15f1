/*
 * Controls the scene's post-processing effect as a singleton. Initialize must run first: it finds
 * the "SceneCam" child of the main camera, creates the PostProcessingManager on it, and subscribes
 * to scene post-processing events. Those events store or clear the effect bundle name, and a
 * non-empty name is the flag (IsContainPost) that every apply path checks. Entering Play applies
 * the stack to SceneCam and other states remove it. A slide transition hands the profile from
 * SceneCam to transition camera 00, then to 01, then back, clearing the source profile one frame
 * after each hand-off. OnStateChanged swaps which camera renders the BIT_LAYER_PPT layers.
 */
using SylaTec;
using PostProcessingPlugin;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.PostProcessing;
using RallaTor.Scripts.Core;
using Common;

namespace EltaTix.PostProcessing
{
    public class PostProcessingController : BasicOperation.MonoSingletonBase<PostProcessingController>
    {
        /// <summary>
        /// Culling-mask bits that OnStateChanged clears on one camera and sets on the other.
        /// </summary>
        private const int BIT_LAYER_PPT = 6160;

        /// <summary>
        /// Null until Initialize runs, which is why most methods check it first.
        /// </summary>
        private PostProcessingManager _postProcessingMgr;
        private Camera _sceneCam;
        public Camera SceneCam
        {
            get { return _sceneCam; }
            set { _sceneCam = value; }
        }
        public string PostprocessingPath { private set; get; }

        public void Initialize()
        {
            // The camera is looked up before the manager is created. If no camera is found, the
            // manager exists but is never initialised.
            FindSceneCam();

            _postProcessingMgr = new PostProcessingManager();
            if (this.SceneCam != null)
                _postProcessingMgr.Initialize(this.SceneCam);

            // Folder under StreamingAssets that scene events pass to OnLoadPostprocessVal as the
            // bundle path.
            PostprocessingPath = Path.Combine(Application.streamingAssetsPath, "Postprocessings");

            SceneDataManager.Instance.OnScenePostProgressing += OnScenePostprogressEvent;
        }

        public void Release()
        {
            if (_postProcessingMgr != null)
            {
                _postProcessingMgr.Release();
            }

            SceneDataManager.Instance.OnScenePostProgressing -= OnScenePostprogressEvent;
        }

        /// <summary>
        /// 找到场景摄像机
        /// </summary>
        private void FindSceneCam()
        {
            // Failures only log and leave _sceneCam unchanged, so SceneCam may stay null.
            if (CameraManager.MainCamera != null)
            {
                Transform sceneCamTransform = CameraManager.MainCamera.transform.Find("SceneCam");
                if (sceneCamTransform != null)
                {
                    this._sceneCam = sceneCamTransform.gameObject.GetComponent<Camera>();
                    if (this._sceneCam == null)
                    {
                        UnityEngine.Debug.LogWarning(" ## Uni Output ## cls:PPTSceneController func:FindSceneCam info: get scene Cam Failed ");
                    }
                }
                else
                {
                    UnityEngine.Debug.LogWarning(" ## Uni Output ## cls:PPTSceneController func:FindSceneCam info: not found scene Cam ");
                }
            }
            else
            {
                UnityEngine.Debug.LogError(" ## Uni Output ## cls:PPTSceneController func:FindSceneCam info: there is no main Cam ");
            }
        }

        /// <summary>
        /// 监听场景进度OnScenePostProgressing
        /// </summary>
        private void OnScenePostprogressEvent(string id, string abName)
        {
            // Only when both id and bundle name are given and a default scene object exists is
            // that object moved to layer 11 and the effect loaded. Missing values clear PPABName,
            // so IsContainPost becomes false.
            if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(abName))
            {
                GameObject BG = PPTSceneController.Instance.GetDefaultSceneGObj();
                if (BG != null)
                {
                    LayerUtility.SetLayer(BG.transform, 11, true);
                    //特效相机加载后期特效
                    OnLoadPostprocessVal(PostprocessingPath, abName);
                }
            }
            else
            {
                if (_postProcessingMgr != null)
                    _postProcessingMgr.PPABName = null;
            }
        }

        public bool IsContainPost()
        {
            var ret = false;
            // A stored, non-empty bundle name is the only test for an active effect.
            if (_postProcessingMgr != null && !string.IsNullOrEmpty(_postProcessingMgr.PPABName))
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// 读取后期特效
        /// </summary>
        /// <param name="ppABpath"></param>
        /// <param name="ppABName"></param>
        public void OnLoadPostprocessVal(string ppABpath, string ppABName)
        {
            if (_postProcessingMgr != null)
            {
                UnityEngine.Debug.Log($"## Uni Output ## cls: func: info: OnLoadPostprocessVal pp AB Path {ppABpath}");
                UnityEngine.Debug.Log("## Uni Output ## cls: func: info: OnLoadPostprocessVal pp AB Name " + ppABName);

                // Path and name are stored even when empty, so an empty name also turns
                // IsContainPost off.
                this._postProcessingMgr.PPABPath = ppABpath;
                this._postProcessingMgr.PPABName = ppABName;
                // 读取预设的pp特效文件路径
                if (!string.IsNullOrEmpty(ppABName))
                {
                    // Start time in seconds. The load callback logs the elapsed time; for example,
                    // a start of 12.0 and a finish of 12.4 logs 0.4.
                    var timeSpan = Time.realtimeSinceStartup;
                    this._postProcessingMgr.LoadPostProcessing(ppABpath, ppABName, "PostProcessingStack", (a,
                        b) =>
                    {
                        LogHelper.Log(null, GetType().Name, nameof(OnLoadPostprocessVal),
                            "name:" + ppABName,
                            Time.realtimeSinceStartup - timeSpan);
                    });
                }
                else
                {
                    // With no effect named, any post-processing behaviour left on either
                    // transition camera is removed.
                    DestroyPostComp(TransitionPlayControl.Instance.GetTransitionEffectCamCompl00());
                    DestroyPostComp(TransitionPlayControl.Instance.GetTransitionEffectCamCompl01());
                }
            }
        }

        /// <summary>
        ///  进入播放模式
        /// </summary>
        public void OnEnterPlayMode(Camera cam)
        {
            // Re-applies the stored bundle to the given camera, and only when a bundle name is
            // stored.
            if (_postProcessingMgr != null && !string.IsNullOrEmpty(_postProcessingMgr.PPABName))
            {
                var ppABpath = this._postProcessingMgr.PPABPath;
                var ppABName = this._postProcessingMgr.PPABName;

                UnityEngine.Debug.Log($"## Uni Output ## cls: func: info: OnEnterPlayMode pp AB Path {ppABpath}");
                UnityEngine.Debug.Log("## Uni Output ## cls: func: info: OnEnterPlayMode pp AB Name " + ppABName);

                _postProcessingMgr.ApplyPostProcessing(ppABpath, ppABName, "PostProcessingStack", cam);
            }

            UnityEngine.Debug.Log(" ## Uni Output ## cls:PostProcessingController func:OnEnterPlayMode info: Enter PlayMode ");
        }

        /// <summary>
        ///  退出播放模式
        /// </summary>
        public void OnLeavePlayMode(Camera cam)
        {
            if (_postProcessingMgr != null)
                _postProcessingMgr.DisapplyPostProcessing("PostProcessingStack", cam);
            UnityEngine.Debug.Log(" ## Uni Output ## cls:PostProcessingController func:OnLeavePlayMode info: Leave PlayMode ");
        }

        public void DestroyPostComp(Camera cam)
        {
            //特效场景移出
            if (cam != null)
            {
                PostProcessingBehaviour postComp = cam.gameObject.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>();
                if (postComp != null)
                {
                    // Unity's Destroy takes effect at the end of the frame, not immediately.
                    GameObject.Destroy(postComp);
                }
            }
        }

        /// <summary>
        /// 响应状态
        /// </summary>
        public void OnListenStateChange(object sender, StateTransitionEventArgs args)
        {
            // Null args are ignored and the camera state stays as it is.
            if (args != null)
            {
                // A transition into Play applies the effect on the scene camera and any other
                // state takes it off.
                if (args.CurState == FSMStateEnum.Play)
                {
                    OnEnterPlayMode(SceneCam);
                }
                else
                {
                    OnLeavePlayMode(SceneCam);
                }
            }
        }

        /// <summary>
        /// 响应过渡特效
        /// </summary>
        public void OnTransitionEffectStart(object sender, System.EventArgs e)
        {
            // Stage one of three: SceneCam to camera 00, then 00 to 01 in the middle, then 01 back
            // to SceneCam at the end. With no effect, both transition cameras are stripped
            // instead.
            if (IsContainPost())
            {
                //开始转场特效
                OnTransitEffect(0, SceneCam, TransitionPlayControl.Instance.GetTransitionEffectCamCompl00());
            }
            else
            {
                //pp相机摄像机
                DestroyPostComp(TransitionPlayControl.Instance.GetTransitionEffectCamCompl00());
                DestroyPostComp(TransitionPlayControl.Instance.GetTransitionEffectCamCompl01());
            }
        }
        public void OnTransitionEffectMid(object sender, System.EventArgs e)
        {
            if (IsContainPost())
            {
                //转场特效中间状态
                OnTransitEffect(1, TransitionPlayControl.Instance.GetTransitionEffectCamCompl00(), TransitionPlayControl.Instance.GetTransitionEffectCamCompl01());
            }
        }
        public void OnTransitionEffectEnd(object sender, System.EventArgs e)
        {
            if (IsContainPost())
            {
                //转场特效播放结束
                OnTransitEffect(2, TransitionPlayControl.Instance.GetTransitionEffectCamCompl01(), SceneCam,
                    () => { });
            }
        }

        /// <summary>
        /// 从一个摄像机转场到另外一个摄像机
        /// </summary>
        public void OnTransitEffect(int state, Camera srcCam, Camera destCam, Action callback = null)
        {
            //获得特效组件
            PostProcessingBehaviour srcPPBehave = _postProcessingMgr.GetOrAddPPTComponent(srcCam);//获取到这个摄像机上某pp组件的值
            // Both cameras get a behaviour through GetOrAddPPTComponent, so the destination can
            // receive a profile even if it had none.
            PostProcessingBehaviour destPPBehave = _postProcessingMgr.GetOrAddPPTComponent(destCam);
            if (srcPPBehave != null && destPPBehave != null)
            {
                // The destination takes the source's profile, so for one frame both cameras render
                // with it.
                destPPBehave.profile = srcPPBehave.profile; //新相机上用之前的pp组件设置值
            }
            // The source profile is cleared one frame later, inside the coroutine handed to
            // Task.CreateTask.
            Task.CreateTask(DelayApplyPPEffect(srcPPBehave, callback));
        }

        private IEnumerator DelayApplyPPEffect(PostProcessingBehaviour srcPPBehave, Action callback = null)
        {
            // Waits exactly one frame before clearing, so the destination is already rendering the
            // profile.
            yield return null;

            if (srcPPBehave != null)
            {
                srcPPBehave.profile = null;
            }

            if (callback != null)
            {
                callback();
            }

        }

        public void OnStateChanged(int state)
        {
            // State 1 makes SceneCam render the BIT_LAYER_PPT layers: the main camera stops
            // clearing and drops those bits, while SceneCam is activated and gains them. Values
            // other than 1 and 0 change nothing.
            if (state == 1) // 现态
            {
                if (CameraManager.MainCamera != null)
                {
                    CameraManager.MainCamera.clearFlags = CameraClearFlags.Nothing;

                    var _cullingMask = CameraManager.MainCamera.cullingMask;
                    // Clears only the constant's bits. Example: a mask of BIT_LAYER_PPT | 1
                    // becomes 1.
                    _cullingMask &= ~BIT_LAYER_PPT;
                    CameraManager.MainCamera.cullingMask = _cullingMask;
                }

                if (SceneCam != null)
                {
                    SceneCam.gameObject.SetActive(true);

                    var _cullingMask = SceneCam.cullingMask;
                    _cullingMask |= BIT_LAYER_PPT;
                    SceneCam.cullingMask = _cullingMask;
                }
            }
            else if (state == 0) // 非现态
            {
                if (CameraManager.MainCamera != null)
                {
                    // State 0 reverses state 1. The main camera clears to skybox and renders the
                    // layers itself, and SceneCam is set to cull everything and deactivated.
                    CameraManager.MainCamera.clearFlags = CameraClearFlags.Skybox;

                    var _cullingMask = CameraManager.MainCamera.cullingMask;
                    _cullingMask |= BIT_LAYER_PPT;
                    CameraManager.MainCamera.cullingMask = _cullingMask;
                }

                if (SceneCam != null)
                {
                    SceneCam.cullingMask = 0;
                    SceneCam.gameObject.SetActive(false);
                }
            }
        }
    }
}
