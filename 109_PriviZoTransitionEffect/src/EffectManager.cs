/*
 * Runs camera-driven scene transitions with two effect cameras, two camera paths and one effect
 * component. Init creates the cameras; each start method picks an effect component on camera 00,
 * optionally loads two path files (cached per key), and starts the first stage. When the first
 * path or the effect reports progress, OnCamPath01AnimStart begins stage two: it sets up the
 * effect, plays the second path on camera 01, and OnCamPath02End finally hides the cameras and
 * raises the completion listener. _bPlaying blocks overlapping runs, and _bMoveBack swaps which
 * path plays first; UnityAction fields are raised at start, in, middle, out and completion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.TransitionEffect
{
    public class EffectManager : MonoBehaviour
    {
        /// <summary>
        /// Appended to DefaultAssetBundleFolder by plain concatenation in CreateCameraPath to find
        /// the bundle holding the "CameraPath" prefab.
        /// </summary>
        public const string ABPath = "/TransitionEffect/3dppt_transition.ab";

        /// <summary>
        /// Shared root for the prefab bundle and for every path file; it needs a value before the
        /// first path is loaded.
        /// </summary>
        private static string defaultAssetBundleFolder;

        private Camera _effectCamCompl00;

        private Camera _effectCamCompl01;

        private EffectBase _effectCompl;

        /// <summary>
        /// Cache of path instances keyed by the path string given to the start methods; the same
        /// key yields the same scene object on every later run.
        /// </summary>
        public Dictionary<string, CameraPath> _camPath = new Dictionary<string, CameraPath>();

        /// <summary>
        /// Companion data per path key, built once from the cached CameraPath on first load and
        /// passed with that path to RecalculatePath and PlayCamAnim.
        /// </summary>
        private Dictionary<string, CameraPathOri> _camEffectPathOri = new Dictionary<string, CameraPathOri>();

        private CameraPathOri _curCamEffectPathOri00 = null;

        private CameraPathOri _curCamEffectPathOri01 = null;

        private EffectType _curEffectType = EffectType.ST_CamBlurEffect;

        /// <summary>
        /// Latch so stage two starts only once per run; the start methods and OnCamPath02End reset
        /// it.
        /// </summary>
        private bool onCamPath01AnimStartComplete = false;

        private CameraPath _curCamPath00;

        private CameraPath _curCamPath01;

        private CameraPathManager _camPathMgr;

        /// <summary>
        /// Prefab loaded once from the bundle and instantiated for each new path.
        /// </summary>
        private GameObject _prefab;

        private bool _bPlaying = false;

        /// <summary>
        /// When true, path 01 plays first on camera 00 and path 00 plays second on camera 01; when
        /// false the roles are the reverse.
        /// </summary>
        private bool _bMoveBack;

        private string _effectDataKey;

        public UnityAction OnTransEffectPathStart;

        public UnityAction OnTransEffectOutListener;

        public UnityAction OnTransEffectMidListener;

        public UnityAction OnTransEffectInListener;

        public UnityAction OnTransEffectAddCompListener;

        public UnityAction OnTransitEfctCompletedListener;

        /// <summary>
        /// Latch so OnEffectMiddle acts once per run; reset by LoadCamPaths and by the start
        /// methods.
        /// </summary>
        private bool isPlayed;

        public static string DefaultAssetBundleFolder
        {
            get
            {
                return EffectManager.defaultAssetBundleFolder;
            }
            set
            {
                EffectManager.defaultAssetBundleFolder = value;
            }
        }

        public static float BackSpeedRate = 1.5f;

        /// <summary>
        /// Static, so every manager shares it; each start method overwrites it and every
        /// PlayCamAnim call reads it.
        /// </summary>
        public static float SpeedRate = 1f;

        public Camera EffectCamCompl00
        {
            get
            {
                return this._effectCamCompl00;
            }
            set
            {
                this._effectCamCompl00 = value;
            }
        }

        public Camera EffectCamCompl01
        {
            get
            {
                return this._effectCamCompl01;
            }
            set
            {
                this._effectCamCompl01 = value;
            }
        }
        

        public EffectType CurEffectType
        {
            get
            {
                return this._curEffectType;
            }
            set
            {
                this._curEffectType = value;
            }
        }

        public bool bPlaying
        {
            get
            {
                return this._bPlaying;
            }
            set
            {
                this._bPlaying = value;
            }
        }

        public EffectBase EffectCompl
        {
            get
            {
                return this._effectCompl;
            }
            set
            {
                this._effectCompl = value;
            }
        }

        /// <summary>
        /// Must run before any start method, since all of them use _camPathMgr and the two cameras.
        /// Both cameras are created inactive and parented to this manager.
        /// </summary>
        public void Init(GameObject go)
        {
            this._camPathMgr = new CameraPathManager();
            GameObject camObject00 = new GameObject("Effect Camera 00");
            camObject00.SetActive(false);
            this._effectCamCompl00 = camObject00.AddComponent<Camera>();
            this._effectCamCompl00.depth = 4f;
            this._effectCamCompl00.farClipPlane = 5000f;
            this._effectCamCompl00.allowHDR = false;
            this._effectCamCompl00.allowMSAA = false;
            camObject00.transform.SetParent(base.transform);
            GameObject camObject01 = new GameObject("Effect Camera 01");
            camObject01.SetActive(false);
            this._effectCamCompl01 = camObject01.AddComponent<Camera>();
            // Depth 5 against 4, so while both are active camera 01 renders after, and over,
            // camera 00.
            this._effectCamCompl01.depth = this._effectCamCompl00.depth + 1f;
            this._effectCamCompl01.farClipPlane = 5000f;
            this._effectCamCompl01.allowHDR = false;
            this._effectCamCompl01.allowMSAA = false;
            camObject01.transform.SetParent(base.transform);
        }

        /// <summary>
        /// Only the first event of the path is retargeted, so the path needs at least one event.
        /// </summary>
        private void SetCamPathEvtTarget(CameraPath camPath, GameObject tGObj)
        {
            if (camPath != null && camPath.eventList != null)
            {
                CameraPathEvent item = camPath.eventList[0];
                if (item != null)
                {
                    item.target = tGObj;
                }
            }
        }

        /// <summary>
        /// Clears the listeners, clears and destroys the two current paths, and destroys both
        /// cameras; a start method used after this finds null cameras.
        /// </summary>
        public void Destroy()
        {
            this.OnTransEffectInListener = null;
            this.OnTransEffectMidListener = null;
            this.OnTransEffectOutListener = null;
            this.OnTransEffectPathStart = null;
            this.OnTransitEfctCompletedListener = null;
            if (this._curCamPath00 != null)
            {
                this._curCamPath00.Clear();
                UnityEngine.Object.Destroy(this._curCamPath00.gameObject);
            }
            this._curCamPath00 = null;
            if (this._curCamPath01 != null)
            {
                this._curCamPath01.Clear();
                UnityEngine.Object.Destroy(this._curCamPath01.gameObject);
            }
            this._curCamPath01 = null;
            if (this._effectCamCompl00 != null)
            {
                UnityEngine.Object.Destroy(this._effectCamCompl00.gameObject);
            }
            if (this._effectCamCompl01 != null)
            {
                UnityEngine.Object.Destroy(this._effectCamCompl01.gameObject);
            }
        }

        /// <summary>
        /// 根据切换效果类型预先加载路径文件
        /// </summary>
        public void LoadCamPaths(string pathXml1, string pathXml2)
        {
            // Resets the middle latch, then loads both paths and hides them until Play
            // recalculates and animates them.
            isPlayed = false;
            LoadCamPath(pathXml1, ref _curCamPath00, ref _curCamEffectPathOri00);
            LoadCamPath(pathXml2, ref _curCamPath01, ref _curCamEffectPathOri01);
            _curCamPath00.gameObject.SetActive(false);
            _curCamPath01.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns through the ref parameters. LoadCameraPath always stores the key, even after an
        /// exception, so the indexer on _camPath finds it when the companion data is built. The
        /// path's first event is then aimed at this manager's GameObject.
        /// </summary>
        private void LoadCamPath(string pathXml, ref CameraPath cameraPath, ref CameraPathOri curCamEffectPathOri)
        {
            var camPath = LoadCameraPath(pathXml);
            var camEffectPathOri = DicGet(_camEffectPathOri, pathXml);
            if (camEffectPathOri == null)
            {
                camEffectPathOri = new CameraPathOri(_camPath[pathXml]);
                _camEffectPathOri[pathXml] = camEffectPathOri;
            }

            cameraPath = camPath;
            curCamEffectPathOri = camEffectPathOri;
            SetCamPathEvtTarget(cameraPath, this.gameObject);
        }

        /// <summary>
        /// Stops the run before dropping the listeners, so nothing fires afterwards from this
        /// manager's own calls.
        /// </summary>
        public void Exit()
        {
            this.StopEffect();
            this.OnTransEffectInListener = null;
            this.OnTransEffectMidListener = null;
            this.OnTransEffectOutListener = null;
            this.OnTransEffectPathStart = null;
            this.OnTransitEfctCompletedListener = null;
        }
        /// <summary>
        /// Path-free variant: Custom2DMove moves the content from the track set by SetTrackTrans.
        /// Stage two is started at once, because no path finish event will trigger it.
        /// </summary>
        public void Start2DMoveEffect(Vector3 startPos, Vector3 destPos, Vector3 startRot, Vector3 destRot, List<GameObject> items, bool bMoveBack = false, float speed = 1f)
        {
            if (this._bPlaying)
            {
                return;
            }
            SpeedRate = speed;
            this.isPlayed = false;
            this._bMoveBack = bMoveBack;
            onCamPath01AnimStartComplete = false;
            if (!(this.OnTransEffectPathStart == null))
            {
                this.OnTransEffectPathStart();
            }
            this.CurEffectType = EffectType.ST_2DMove;
            // Ends any previous run: hides both cameras, stops the old paths and stops the
            // previous effect component.
            this.StopEffect();
            this._effectCompl = Tools.GetOrAddComponent<Custom2DMove>(this._effectCamCompl00.gameObject);
            (this._effectCompl as Custom2DMove).SetItems(items);
            this._effectCompl.SetTrackTrans(startPos, destPos, startRot, destRot);
            if (this._effectCamCompl00 == null || this._effectCamCompl01 == null)
            {
                return;
            }
            this._effectCamCompl00.transform.position = startPos;
            this._effectCamCompl00.transform.eulerAngles = startRot;
            float nowFOV = Camera.main.fieldOfView;
            this._effectCamCompl00.fieldOfView = nowFOV;

            if (this.CurEffectType == EffectType.ST_CamDirectionWipeEffect)
            {
                Rect rect = new Rect(0f, 0f, 1f, 1f);
                this._effectCamCompl01.rect = rect;
            }
            else
            {
                this._effectCamCompl01.fieldOfView = nowFOV;
            }
            // Camera 00 takes the main camera's viewport so the effect covers the same screen
            // area.
            Rect noEffectCamRect = Camera.main.rect;
            this._effectCamCompl00.rect = noEffectCamRect;
            this._bPlaying = true;

            // Removing before adding keeps one handler when the component is reused. Multicast
            // delegates run in subscription order, so on completion OnCamPath02End runs before the
            // OnEffectEnd that OnCamPath01AnimStart adds next.
            this._effectCompl.OnEffectComplete -= this.OnCamPath02End;
            this._effectCompl.OnEffectComplete += this.OnCamPath02End;
            this.OnCamPath01AnimStart();
            if (!(this.OnTransEffectInListener == null))
            {
                this.OnTransEffectInListener();
            }
        }
        /// <summary>
        /// The fade effect is played right away here instead of in OnCamPath01Anim, which skips
        /// ST_2DFade. Its midpoint starts the second path through OnEffectMiddle, and its
        /// completion raises the out listener through OnEffectEnd.
        /// </summary>
        public void StartTwoDFadeEffect(Vector3 startPos, Vector3 destPos, Vector3 startRot, Vector3 destRot, string pathXml1, string pathXml2, string effectDataKey, List<GameObject> items, bool bMoveBack = false, float speed = 1f)
        {
            if (this._bPlaying)
            {
                return;
            }
            this.isPlayed = false;

            if (this.OnTransEffectPathStart != null)
            {
                this.OnTransEffectPathStart();
            }
            this.CurEffectType = EffectType.ST_2DFade;
            this._effectDataKey = effectDataKey;
            this._bMoveBack = bMoveBack;
            SpeedRate = speed;
            this.onCamPath01AnimStartComplete = false;
            this.StopEffect();
            this.LoadCamPaths(pathXml1, pathXml2);
            this._effectCompl = Tools.GetOrAddComponent<CustomTwoDFadeEffect>(this._effectCamCompl00.gameObject);
            if (this._effectCompl != null)
            {
                (this._effectCompl as CustomTwoDFadeEffect).EffectDatakey = (this._effectDataKey);
                (this._effectCompl as CustomTwoDFadeEffect).SetItems(items);
            }
            // Paths are recalculated and the first one starts on camera 00 before the effect
            // begins.
            this.Play(startPos, startRot, destPos, destRot, bMoveBack);
            this._effectCompl.Play(this._bMoveBack);
            this._effectCompl.OnEffectMiddle -= this.OnEffectMiddle;
            this._effectCompl.OnEffectMiddle += this.OnEffectMiddle;
            this._effectCompl.OnEffectComplete -= this.OnEffectEnd;
            this._effectCompl.OnEffectComplete += this.OnEffectEnd;

            if (this.OnTransEffectInListener != null)
            {
                this.OnTransEffectInListener();
            }
        }
        /// <summary>
        /// Same flow as Start2DMoveEffect for any EffectBase subclass T, with no items and no path
        /// files.
        /// </summary>
        public void StartEffect<T>(Vector3 startPos, Vector3 destPos, Vector3 startRot, Vector3 destRot, bool bMoveBack = false, float speed = 1f) where T : EffectBase
        {
            if (this._bPlaying)
            {
                return;
            }
            this.isPlayed = false;
            this._bMoveBack = bMoveBack;
            SpeedRate = speed;
            onCamPath01AnimStartComplete = false;
            if (this.OnTransEffectPathStart != null)
            {
                this.OnTransEffectPathStart();
            }
            this.CurEffectType = EffectType.ST_Custom;
            this.StopEffect();

            this._effectCompl = Tools.GetOrAddComponent<T>(this._effectCamCompl00.gameObject);
            this._effectCompl.SetTrackTrans(startPos, destPos, startRot, destRot);
            if (this._effectCamCompl00 == null || this._effectCamCompl01 == null)
            {
                return;
            }
            this._effectCamCompl00.transform.position = startPos;
            this._effectCamCompl00.transform.eulerAngles = startRot;
            float nowFOV = Camera.main.fieldOfView;
            this._effectCamCompl00.fieldOfView = nowFOV;

            if (this.CurEffectType == EffectType.ST_CamDirectionWipeEffect)
            {
                Rect rect = new Rect(0f, 0f, 1f, 1f);
                this._effectCamCompl01.rect = rect;
            }
            else
            {
                this._effectCamCompl01.fieldOfView = nowFOV;
            }
            Rect noEffectCamRect = Camera.main.rect;
            this._effectCamCompl00.rect = noEffectCamRect;
            this._bPlaying = true;

            // Under ST_Custom, OnCamPath01Anim keeps the T component, subscribes OnEffectMiddle
            // and OnEffectEnd and plays it.
            this.OnCamPath01AnimStart();

            // Subscribed after the call above, so on completion OnEffectEnd runs before
            // OnCamPath02End ends the run.
            this._effectCompl.OnEffectComplete -= this.OnCamPath02End;
            this._effectCompl.OnEffectComplete += this.OnCamPath02End;

            if (this.OnTransEffectInListener != null)
            {
                this.OnTransEffectInListener();
            }
        }

        /// <summary>
        /// 触发动画
        /// </summary>
        public void StartEffect(EffectType effectType, Vector3 startPos, Vector3 destPos, Vector3 startRot, Vector3 destRot
            , string pathXml1, string pathXml2, string effectDataKey, bool bMoveBack = false, float speed = 1f)
        {
            // Path-based entry: the first path's finish event starts stage two and the second
            // path's finish event ends the run.
            if (this._bPlaying)
            {
                return;
            }
            // ST_NONE leaves cameras and paths alone and raises start, out, middle, in and
            // completed one after another in this call; the add-component listener is not raised.
            if (effectType == EffectType.ST_NONE)
            {
                if (this.OnTransEffectPathStart != null)
                {
                    this.OnTransEffectPathStart();
                }
                if (this.OnTransEffectOutListener != null)
                {
                    this.OnTransEffectOutListener();
                }
                if (this.OnTransEffectMidListener != null)
                {
                    this.OnTransEffectMidListener();
                }
                if (this.OnTransEffectInListener != null)
                {
                    this.OnTransEffectInListener();
                }
                if (this.OnTransitEfctCompletedListener != null)
                {
                    this.OnTransitEfctCompletedListener();
                }
                return;
            }

            if (this.OnTransEffectPathStart != null)
            {
                this.OnTransEffectPathStart();
            }
            this.CurEffectType = effectType;
            this._effectDataKey = effectDataKey;
            this._bMoveBack = bMoveBack;
            SpeedRate = speed;
            this.onCamPath01AnimStartComplete = false;
            this.StopEffect();
            this.LoadCamPaths(pathXml1, pathXml2);
            // The finish handlers follow play order. Going forward, path 00 plays first, so its
            // end starts stage two and path 01's end finishes the run; going back, path 01 plays
            // first and the roles swap. Removing before adding keeps one handler per event across
            // runs.
            if (bMoveBack)
            {
                var tmpAnimator = _curCamPath00.GetComponent<CameraPathAnimator>();
                tmpAnimator.AnimationFinishedEvent -= this.Animation1FinishedEvent;
                tmpAnimator.AnimationFinishedEvent += this.Animation1FinishedEvent;
                tmpAnimator = _curCamPath01.GetComponent<CameraPathAnimator>();
                tmpAnimator.AnimationFinishedEvent -= this.Animation0FinishedEvent;
                tmpAnimator.AnimationFinishedEvent += this.Animation0FinishedEvent;
            }
            else
            {
                var tmpAnimator = _curCamPath00.GetComponent<CameraPathAnimator>();
                tmpAnimator.AnimationFinishedEvent -= this.Animation0FinishedEvent;
                tmpAnimator.AnimationFinishedEvent += this.Animation0FinishedEvent;
                tmpAnimator = _curCamPath01.GetComponent<CameraPathAnimator>();
                tmpAnimator.AnimationFinishedEvent -= this.Animation1FinishedEvent;
                tmpAnimator.AnimationFinishedEvent += this.Animation1FinishedEvent;
            }
            // Recalculates both paths against the endpoints and starts the first one on camera 00.
            this.Play(startPos, startRot, destPos, destRot, bMoveBack);

            if (this.OnTransEffectInListener != null)
            {
                this.OnTransEffectInListener();
            }
        }

        /// <summary>
        /// One-shot: removes itself from the path that played first, then starts stage two; the
        /// latch in OnCamPath01AnimStart ignores any repeat.
        /// </summary>
        private void Animation0FinishedEvent() 
        {
            if (_bMoveBack)
            {
                var tmpAnimator = _curCamPath01.GetComponent<CameraPathAnimator>();
                tmpAnimator.AnimationFinishedEvent -= this.Animation0FinishedEvent;
            }
            else
            {
                var tmpAnimator = _curCamPath00.GetComponent<CameraPathAnimator>();
                tmpAnimator.AnimationFinishedEvent -= this.Animation0FinishedEvent;
            }
            OnCamPath01AnimStart();
        }

        /// <summary>
        /// One-shot on the second path; the run is completed only while still playing, so a finish
        /// after StopEffect raises no completion listener.
        /// </summary>
        private void Animation1FinishedEvent() 
        {
            if (_bMoveBack)
            {
                var tmpAnimator = _curCamPath00.GetComponent<CameraPathAnimator>();
                tmpAnimator.AnimationFinishedEvent -= this.Animation1FinishedEvent;
            }
            else
            {
                var tmpAnimator = _curCamPath01.GetComponent<CameraPathAnimator>();
                tmpAnimator.AnimationFinishedEvent -= this.Animation1FinishedEvent;
            }
            if (_bPlaying)
            { 
                OnCamPath02End();
            }
        } 

        /// <summary>
        /// Halts everything without raising any listener. The latches are left as they are; each
        /// start method resets them itself.
        /// </summary>
        public void StopEffect()
        {
            this._bPlaying = false;
            if (this._effectCamCompl00 != null)
            {
                this._effectCamCompl00.gameObject.SetActive(false);
            }
            if (this._effectCamCompl01 != null)
            {
                this._effectCamCompl01.gameObject.SetActive(false);
            }
            if (this._curCamPath00 != null && this._camPathMgr != null)
            {
                this._camPathMgr.StopCamAnim(_curCamPath00);
            }
            if (this._curCamPath01 != null && this._camPathMgr != null)
            {
                this._camPathMgr.StopCamAnim(_curCamPath01);
            }
            if (this._effectCompl != null)
            {
                this._effectCompl.Stop();
            }
        }

        /// <summary>
        /// Forward, path 00 is recalculated at the start pose and path 01 at the destination;
        /// backward swaps the poses. The last RecalculatePath argument marks path 01 in both cases.
        /// The path that plays first then runs on camera 00.
        /// </summary>
        private void Play(Vector3 startPos, Vector3 startRot, Vector3 toPos, Vector3 toRot, bool moveBack)
        {
            if (this._effectCamCompl00 == null || this._effectCamCompl01 == null)
            {
                return;
            }
            this._effectCamCompl00.transform.position = startPos;
            this._effectCamCompl00.transform.eulerAngles = startRot;

            float nowFOV = Camera.main.fieldOfView;
            this._effectCamCompl00.fieldOfView = nowFOV;

            if (this.CurEffectType == EffectType.ST_CamDirectionWipeEffect)
            {
                Rect rect = new Rect(0f, 0f, 1f, 1f);
                this._effectCamCompl01.rect = rect;
            }
            else
            {
                this._effectCamCompl01.fieldOfView = nowFOV;
            }
            Rect noEffectCamRect = Camera.main.rect;
            this._effectCamCompl01.rect = noEffectCamRect;

            // Without a path manager, which only Init creates, nothing is animated and _bPlaying
            // is left as it was.
            if (this._camPathMgr != null)
            {
                if (moveBack)
                {
                    this._camPathMgr.RecalculatePath(_curCamPath00, toPos, toRot, _curCamEffectPathOri00, false);
                    this._camPathMgr.RecalculatePath(_curCamPath01, startPos, startRot, _curCamEffectPathOri01, true);
                }
                else
                {
                    this._camPathMgr.RecalculatePath(_curCamPath00, startPos, startRot, _curCamEffectPathOri00, false);
                    this._camPathMgr.RecalculatePath(_curCamPath01, toPos, toRot, _curCamEffectPathOri01, true);
                }

                if (moveBack)
                {
                    this._camPathMgr.PlayCamAnim(_curCamPath01, this._effectCamCompl00.gameObject, moveBack, _curCamEffectPathOri01, null, SpeedRate);
                }
                else
                {
                    this._camPathMgr.PlayCamAnim(_curCamPath00, this._effectCamCompl00.gameObject, moveBack, _curCamEffectPathOri00, null, SpeedRate);
                }
                this._bPlaying = true;
            }
        }

        /// <summary>
        /// Starts stage two only when going back; the forward counterpart follows.
        /// </summary>
        public void OnCamPath01BackAnimEnd()
        {
            if (this._bMoveBack)
            {
                this.OnCamPath01AnimStart();
            }
        }

        public void OnCamPath01AnimEnd()
        {
            if (!this._bMoveBack)
            {
                this.OnCamPath01AnimStart();
            }
        }

        /// <summary>
        /// Runs once per run. For wipe and radial blur the first path's animation is stopped before
        /// the second path starts on camera 01.
        /// </summary>
        public void OnCamPath01AnimStart()
        {
            if (onCamPath01AnimStartComplete)
            {
                return;
            }
            onCamPath01AnimStartComplete = true;
            if (this._camPathMgr != null)
            {
                switch (this._curEffectType)
                {
                    case EffectType.ST_CamDirectionWipeEffect:
                    case EffectType.ST_CamRadialBlurEffect:
                        //停止第一条轨迹
                        this._camPathMgr.StopCamAnim(_curCamPath00);
                        break;
                }
            }
            this.OnCamPath01Anim();
        }

        /// <summary>
        /// Selects the effect for stage two. 2DFade, 2DMove and Custom keep the component chosen by
        /// their start method, and unlisted types fall back to blur. Wipe and radial blur start the
        /// second path on camera 01 right here instead of at the effect's midpoint. Going forward,
        /// OnCamPath02AnimEnd is passed as the finish handler; going back, null is passed.
        /// </summary>
        private void OnCamPath01Anim()
        {
            switch (this._curEffectType)
            {
                case EffectType.ST_2DFade:
                case EffectType.ST_2DMove:
                case EffectType.ST_Custom:
                    break;
                case EffectType.ST_CamBlurEffect:
                    this._effectCompl = Tools.GetOrAddComponent<CustomBlurEffect>(this._effectCamCompl00.gameObject);
                    break;
                case EffectType.ST_CamDirectionWipeEffect:
                    this._effectCompl = Tools.GetOrAddComponent<CustomDirectionWipeEffect>(this._effectCamCompl00.gameObject);
                    if (this._effectCompl != null)
                    {
                        Quaternion rotation;
                        if (this._bMoveBack)
                        {
                            this._camPathMgr.PlayCamAnim(_curCamPath00, this._effectCamCompl01.gameObject, this._bMoveBack, _curCamEffectPathOri00, null, SpeedRate);
                            // The wipe direction comes from the rotation of the path that played
                            // first, sampled at 0.9.
                            rotation = this._curCamPath01.GetPathRotation(0.9f, true);
                        }
                        else
                        {
                            this._camPathMgr.PlayCamAnim(_curCamPath01, this._effectCamCompl01.gameObject, this._bMoveBack, _curCamEffectPathOri01, new CameraPathAnimator.AnimationFinishedEventHandler(this.OnCamPath02AnimEnd), SpeedRate);
                            rotation = this._curCamPath00.GetPathRotation(0.9f, true);
                        }
                        (this._effectCompl as CustomDirectionWipeEffect).TargetCam = this._effectCamCompl01;
                        // For the identity rotation (x=y=z=0, w=1) this gives atan2(0, 1) = 0. For
                        // a pure X rotation by θ, with x=sin(θ/2) and w=cos(θ/2), it gives
                        // atan2(sin θ, cos θ) = θ in radians. Going back negates the angle.
                        float angle = Mathf.Atan2(2f * rotation.x * rotation.w - 2f * rotation.y * rotation.z, 1f - 2f * rotation.x * rotation.x - 2f * rotation.z * rotation.z);
                        if (this._bMoveBack)
                        {
                            (this._effectCompl as CustomDirectionWipeEffect).SetMatDirection(-angle);
                        }
                        else
                        {
                            (this._effectCompl as CustomDirectionWipeEffect).SetMatDirection(angle);
                        }
                    }
                    break;
                case EffectType.ST_CamRadialBlurEffect:
                    this._effectCompl = Tools.GetOrAddComponent<CustomRadialBlurEffect>(this._effectCamCompl00.gameObject);
                    if (this._effectCompl != null)
                    {
                        if (this._bMoveBack)
                        {
                            this._camPathMgr.PlayCamAnim(_curCamPath00, this._effectCamCompl01.gameObject, this._bMoveBack, _curCamEffectPathOri00, null, SpeedRate);
                        }
                        else
                        {
                            this._camPathMgr.PlayCamAnim(_curCamPath01, this._effectCamCompl01.gameObject, this._bMoveBack, _curCamEffectPathOri01, new CameraPathAnimator.AnimationFinishedEventHandler(this.OnCamPath02AnimEnd), SpeedRate);
                        }
                        (this._effectCompl as CustomRadialBlurEffect).TargetCam = this._effectCamCompl01;
                        (this._effectCompl as CustomRadialBlurEffect).EffectDatakey = this._effectDataKey;
                    }
                    break;

                default:
                    this._effectCompl = Tools.GetOrAddComponent<CustomBlurEffect>(this._effectCamCompl00.gameObject);
                    break;
            }

            if (this.OnTransEffectAddCompListener != null)
            {
                this.OnTransEffectAddCompListener();
            }
            // The fade component was already subscribed and played by StartTwoDFadeEffect, so it
            // is skipped here. Removing before adding keeps single handlers on a reused component.
            if (this._effectCompl != null)
            {
                if (this._curEffectType != EffectType.ST_2DFade)
                {
                    this._effectCompl.OnEffectMiddle -= this.OnEffectMiddle;
                    this._effectCompl.OnEffectMiddle += this.OnEffectMiddle;
                    this._effectCompl.OnEffectComplete -= this.OnEffectEnd;
                    this._effectCompl.OnEffectComplete += this.OnEffectEnd;
                    this._effectCompl.Play(this._bMoveBack);
                }
            }
        }

        /// <summary>
        /// Only a forward run that is still playing is completed; the backward counterpart follows.
        /// </summary>
        private void OnCamPath02AnimEnd()
        {
            if (!this._bMoveBack && this._bPlaying)
            {
                this.OnCamPath02End();
            }
        }

        private void OnCamPath02BackAnimEnd()
        {
            if (this._bMoveBack && this._bPlaying)
            {
                this.OnCamPath02End();
            }
        }

        /// <summary>
        /// Stops the second path, hides both cameras and clears the playing flag and the stage
        /// latch before raising completion, so a listener may start the next transition right away.
        /// </summary>
        private void OnCamPath02End()
        {
            if (this._camPathMgr != null)
            {
                this._camPathMgr.StopCamAnim(this._curCamPath01);
            }
            if (this._effectCamCompl00 != null)
            {
                this._effectCamCompl00.gameObject.SetActive(false);
            }
            if (this._effectCamCompl01 != null)
            {
                this._effectCamCompl01.gameObject.SetActive(false);
            }
            this._bPlaying = false;
            this.onCamPath01AnimStartComplete = false;
            if (this.OnTransitEfctCompletedListener != null)
            {
                this.OnTransitEfctCompletedListener();
            }
        }

        /// <summary>
        /// Ends only the visual effect: the component is disabled and camera 01 takes the main
        /// camera's viewport and field of view, so it matches the main view. The run itself stays
        /// active until OnCamPath02End.
        /// </summary>
        private void OnEffectEnd()
        {
            if (this._effectCompl != null)
            {
                this._effectCompl.enabled = false;
            }
            this._effectCamCompl01.rect = Camera.main.rect;
            this._effectCamCompl01.fieldOfView = Camera.main.fieldOfView;
            if (this.OnTransEffectOutListener != null)
            {
                this.OnTransEffectOutListener();
            }
        }

        /// <summary>
        /// Runs once per run. The second path starts on camera 01 here for ST_2DFade and for every
        /// type other than 2DMove, wipe and radial blur. Wipe and radial blur already started it in
        /// OnCamPath01Anim, and 2DMove uses no path. The middle listener is raised in every case.
        /// </summary>
        private void OnEffectMiddle()
        {
            if (this.isPlayed)
            {
                return;
            }
            this.isPlayed = true;
            if (this._camPathMgr != null)
            {
                EffectType curEffectType = this.CurEffectType;
                if (curEffectType != EffectType.ST_2DFade)
                {
                    if (curEffectType != EffectType.ST_2DMove && curEffectType != EffectType.ST_CamDirectionWipeEffect && curEffectType != EffectType.ST_CamRadialBlurEffect)
                    {
                        if (this._bMoveBack)
                        {
                            this._camPathMgr.PlayCamAnim(this._curCamPath00, this._effectCamCompl01.gameObject, this._bMoveBack, _curCamEffectPathOri00, null, SpeedRate);
                        }
                        else
                        {
                            this._camPathMgr.PlayCamAnim(this._curCamPath01, this._effectCamCompl01.gameObject, this._bMoveBack, _curCamEffectPathOri01, null, SpeedRate);
                        }
                    }
                }
                else
                {
                    if (this._bMoveBack)
                    {
                        this._camPathMgr.PlayCamAnim(this._curCamPath00, this._effectCamCompl01.gameObject, this._bMoveBack, _curCamEffectPathOri00, null, SpeedRate);
                    }
                    else
                    {
                        this._camPathMgr.PlayCamAnim(this._curCamPath01, this._effectCamCompl01.gameObject, this._bMoveBack, _curCamEffectPathOri01, null, SpeedRate);
                    }
                }
            }
            if (this.OnTransEffectMidListener != null)
            {
                this.OnTransEffectMidListener();
            }
        }

        /// <summary>
        /// On a cache hit the stored instance is returned. On a miss, a prefab instance is filled
        /// from the file at folder plus key, with its speed list enabled and its FOV list disabled,
        /// and then cached. After an exception the key is still cached with whatever instance
        /// exists, possibly null, so later calls return it without retrying.
        /// </summary>
        private CameraPath LoadCameraPath(string xmlPath)
        {
            var camPath = DicGet<CameraPath>(_camPath, xmlPath);
            try
            {
                if (camPath == null)
                {
                    camPath = CreateCameraPath();
                    // Path.Combine returns xmlPath alone when xmlPath is rooted.
                    string fileName = Path.Combine(EffectManager.DefaultAssetBundleFolder, xmlPath);
                    if (_camPathMgr != null)
                    {
                        this._camPathMgr.LoadCamPathByPath(fileName, camPath);
                    }
                    if (camPath != null)
                    {
                        camPath.speedList.listEnabled = true;
                        camPath.fovList.listEnabled = false;
                    }
                    DicAdd(_camPath, xmlPath, camPath);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("cls:EffectManager func:LoadCameraPath info:" + ex);
                DicAdd(_camPath, xmlPath, camPath);
            }
            return camPath;
        }

        /// <summary>
        /// The bundle is read only until the prefab is found. Each call then instantiates a new
        /// copy at the origin under this manager and returns null if the prefab or its CameraPath
        /// component is missing.
        /// </summary>
        private CameraPath CreateCameraPath()
        {
            if (_prefab == null)
            {
                var fileName = DefaultAssetBundleFolder + ABPath;
                var assetBundle = AssetBundleLoader.Instance.LoadAssetBundle(fileName);
                _prefab = AssetBundleLoader.Instance.LoadGObjFromAB(assetBundle, "CameraPath", false);
            }
            if (_prefab != null)
            {
                GameObject go = UnityEngine.Object.Instantiate(_prefab, Vector3.zero, Quaternion.identity, this.transform);
                if (go.GetComponent<CameraPath>() != null)
                {
                    return go.GetComponent<CameraPath>();
                }
            }
            return null;
        }

        /// <summary>
        /// Inserts the value or overwrites an existing key, so a repeated key never throws.
        /// </summary>
        private void DicAdd<T>(Dictionary<string, T> dic, string key, T arg)
        {
            if (dic.ContainsKey(key))
            {
                dic[key] = arg;
            }
            else
            {
                dic.Add(key, arg);
            }
        }

        /// <summary>
        /// Returns default(T), which is null for the reference types used here, when the key is
        /// absent.
        /// </summary>
        private T DicGet<T>(Dictionary<string, T> dic, string key)
        {
            if (dic.ContainsKey(key))
            {
                return dic[key];
            }
            else
            {
                return default(T);
            }
        }
    }
}
