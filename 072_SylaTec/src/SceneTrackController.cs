/*
 * Places presentation pages and cameras in a 3D scene from configured scene tracks, each pairing a
 * camera pose with a page pose. SceneTrackController is a lazily created singleton; Initialize
 * stores a ratio callback and loads the track files through SceneTrackManager. SetPageSceneTrack
 * then chooses a track for a page, writes its index into the page, moves the page root and raises
 * OnPageTrackChanged. Lookups fall back to built-in default camera and page values when an index
 * has no configured track, and panorama pages build their track from the panorama's own camera
 * data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ND3DPPTCommon;
using GalroRo;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using PriviZo.DataProvider.BaseData;
using GarreLor;
using PriviZo.Panorama;
using DisplayTemplate;

namespace SylaTec
{
    public class SceneTrackController
    {
        /// <summary>
        /// Supplies a uniform scale factor for a page of a file; the placement methods multiply the
        /// page scale by it on all three axes, and use 1 when no callback is set.
        /// </summary>
        public delegate float GetPPTRatioAction(FileInstance file, int pageIndex);

        private static SceneTrackController instance = null;
        private static readonly object locker = new object();
        private GetPPTRatioAction _action;
        public static SceneTrackController Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new SceneTrackController();
                        }
                    }
                }

                return instance;
            }
        }

        private SceneTrackController()
        {
        }

        private WeakEvent<EventHandler<SceneTrackChangedEvent>> weakOnPageTrackChanged = new WeakEvent<EventHandler<SceneTrackChangedEvent>>();
        public event EventHandler<SceneTrackChangedEvent> OnPageTrackChanged
        {
            add { weakOnPageTrackChanged.Add(value); }
            remove { weakOnPageTrackChanged.Remove(value); }
        }

        /// <summary>
        /// The callback is stored before loading because OnSceneTrackConfigLoaded is raised inside
        /// LoadTrack, so its handlers already see it; the elapsed load time is logged afterwards.
        /// </summary>
        public void Initialize(string filePath, GetPPTRatioAction action)
        {
            _action = action;

            float markTime = Time.realtimeSinceStartup;
            LoadTrack(filePath);
            LogHelper.Log(null, this.GetType().Name, "Initialize", null, Time.realtimeSinceStartup - markTime, LogHelper.LogType.Info);
        }

        /// <summary>
        /// Loads only when the path is an existing directory or the platform is mobile; otherwise
        /// nothing is loaded and OnSceneTrackConfigLoaded is not raised.
        /// </summary>
        public void LoadTrack(string filePath)
        {
            //动态模式 文件夹存在 模式判别不可靠
            if (System.IO.Directory.Exists(filePath) || PlatformUtility.IsMobile)
            {
                SceneTrackManager.Instance.Load(filePath, "PathPoint.json", "CameraPoint.json");
                _onSceneTrackConfigLoaded.Invoke();
            }            
        }

        //清理数据
        public void Clear()
        {
            SceneTrackManager.Instance.Clear();
        }

        /// <summary>
        /// The argument goes to GetSceneTrackByPageIndex, so it is treated as a page index of the
        /// current file; the zero vector comes back when no track is found.
        /// </summary>
        public Vector3 GetPPTPointPos(int trackIndex)
        {
            Vector3 pos = Vector3.zero;
            SceneTrack track = GetSceneTrackByPageIndex(trackIndex);

            if (track != null)
            {
                pos = track.GetPPTPointPos();
            }

            return pos;
        }

        /// <summary>
        /// Does nothing for a null page or negative pageIndex. Without a panorama key and with
        /// configured tracks, an in-range pageTrackIndex is used directly. Otherwise the track
        /// after the previous page's one is taken, wrapping round, or, with no previous index, the
        /// page index modulo the count. With 4 tracks, pageTrackIndex 7 and prevPageTrackIndex 2
        /// give (2+1)%4 = 3; with prevPageTrackIndex -1 and pageIndex 5 they give 5%4 = 1.
        /// </summary>
        public void SetPageSceneTrack(PageInstance page, int pageIndex, int pageTrackIndex, int prevPageTrackIndex, string panoramaKey = null)
        {
            if (page != null && pageIndex >= 0)
            {
                SceneTrack track = null;
                int sceneTrackIndex = -1;

                if (string.IsNullOrEmpty(panoramaKey))
                {
                    int sceneTrackCount = SceneTrackManager.Instance.GetSceneTrackCount();

                    if (sceneTrackCount > 0)
                    {
                        if (pageTrackIndex < sceneTrackCount && pageTrackIndex >= 0)
                        {
                            sceneTrackIndex = pageTrackIndex;
                        }
                        else
                        {
                            if (prevPageTrackIndex >= 0)
                            {
                                sceneTrackIndex = (prevPageTrackIndex + 1) % sceneTrackCount;
                            }
                            else
                            {
                                sceneTrackIndex = pageIndex % sceneTrackCount;
                            }                            
                        }

                        if (sceneTrackIndex >= 0 && sceneTrackIndex < sceneTrackCount)
                        {
                            track = GetSceneTrackByTrackIndex(sceneTrackIndex);
                        }                        
                    }
                }

                // Reached for panorama pages or an empty track configuration; sceneTrackIndex then
                // stays -1, and the track is resolved from the page's existing TrackIndex and
                // panorama key.
                if (track == null)
                {
                    track = GetSceneTrackByPage(page);
                }

                SceneTrackChangedEvent e = new SceneTrackChangedEvent();
                e.Target = page;
                e.SceneTrack = track;
                e.SceneTrackIndex = sceneTrackIndex;
                setPageSceneTrack(e);
            }
        }

        /// <summary>
        /// The changed flag is computed before page.TrackIndex is overwritten. It compares the
        /// track at the old index with the new one and, when those are equal, compares the old and
        /// new indices. Placement and the event happen only while FileManager has a current file.
        /// </summary>
        private void setPageSceneTrack(SceneTrackChangedEvent e)
        {
            PageInstance page = e.Target;
            e.SceneTrackChanged = !GetSceneTrackByTrackIndex(page.TrackIndex).Equals(e.SceneTrack);
            if (!e.SceneTrackChanged)
            {
                e.SceneTrackChanged = !(page.TrackIndex == e.SceneTrackIndex);
            }

            if (page != null && FileManager.Instance.CurrentFile != null)
            {
                page.TrackIndex = e.SceneTrackIndex;
                SceneTrack track = e.SceneTrack;
                SetGObjByPPTPoint(page?.Root, track, FileManager.Instance.CurrentFile.GetPageIndex(page));
                // SetGObjByPPTPoint has just assigned a fresh localScale, so this multiplication
                // applies the template page size once instead of compounding over repeated calls.
                if (page.Root != null)
                {
                    page.Root.transform.localScale *= page.DisplayTemplatePageSizeValue;
                }

                weakOnPageTrackChanged.Raise(this, e);
            }
        }

        /// <summary>
        /// With no track the camera gets the default position, angles and field of view, and its
        /// clip planes stay as they were. With a track, field of view and clip planes are written
        /// only if gObj has a Camera; a child named SceneCam then gets the same values so both
        /// cameras frame the scene alike.
        /// </summary>
        public void SetGObjByCamPoint(GameObject gObj, SceneTrack track)
        {
            if (gObj != null)
            {
                if (track == null)
                {
                    gObj.transform.position = _defaultCameraPos;
                    gObj.transform.localEulerAngles = _defaultCameraEulerAngles;

                    Camera cam = gObj.GetComponent<Camera>();
                    if (cam != null)
                    {
                        cam.fieldOfView = _defaultCameraFieldOfView;
                    }
                }
                else
                {
                    gObj.transform.position = track.GetCameraPos();
                    gObj.transform.localEulerAngles = track.GetCameraRot();
                    Camera cam = gObj.GetComponent<Camera>();
                    if (cam != null)
                    {
                        cam.fieldOfView = track.GetCameraFOV();
                        cam.nearClipPlane = track.CamPoint.ClippingPlaneNear;
                        cam.farClipPlane = track.CamPoint.ClippingPlaneFar;

                        //same for the scene camera
                        Transform sceneCamTransform = gObj.transform.Find("SceneCam");
                        Camera sceneCam = sceneCamTransform != null ? sceneCamTransform.GetComponent<Camera>() : null;
                        if (sceneCam != null)
                        {
                            sceneCam.fieldOfView = track.GetCameraFOV();
                            sceneCam.nearClipPlane = track.CamPoint.ClippingPlaneNear;
                            sceneCam.farClipPlane = track.CamPoint.ClippingPlaneFar;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places a page from a display template rather than a scene track; a null template resets
        /// the object to origin, identity rotation and unit scale. The page and its file are found
        /// from the object itself to query the ratio, so a PageScale of (2,2,1) with ratio 1.5
        /// becomes (3,3,1.5).
        /// </summary>
        public void SetPPTByTrack(GameObject gObj, TemplateInfo templateInfo, int pageIndex)
        {
            if (gObj != null)
            {
                if (templateInfo == null)
                {
                    gObj.transform.position = Vector3.zero;
                    gObj.transform.rotation = Quaternion.identity;
                    gObj.transform.localScale = Vector3.one;
                }
                else
                {
                    gObj.transform.position = templateInfo.PagePosition;
                    gObj.transform.rotation = Quaternion.Euler(templateInfo.PageRotation);

                    PageInstance page = FileManager.Instance.GetPage(gObj);
                    FileInstance file = FileManager.Instance.GetFileByPage(page);

                    float ratio = (_action == null) ? 1 : _action(file, pageIndex);

                    Vector3 scale = templateInfo.PageScale;
                    scale.x *= ratio;
                    scale.y *= ratio;
                    scale.z *= ratio;
                    gObj.transform.localScale = scale;
                }
            }
        }

        /// <summary>
        /// Same placement as SetPPTByTrack, but position, rotation and ratio-adjusted scale come
        /// from the track's page point; a null track resets the transform.
        /// </summary>
        public void SetGObjByPPTPoint(GameObject gObj, SceneTrack trackInfo, int pageIndex)
        {
            if (gObj != null)
            {
                if (trackInfo == null)
                {
                    gObj.transform.position = Vector3.zero;
                    gObj.transform.rotation = Quaternion.identity;
                    gObj.transform.localScale = Vector3.one;
                }
                else
                {
                    gObj.transform.position = trackInfo.GetPPTPointPos();
                    gObj.transform.rotation = Quaternion.Euler(trackInfo.GetPPTPointRot());

                    PageInstance page = FileManager.Instance.GetPage(gObj);
                    FileInstance file = FileManager.Instance.GetFileByPage(page);

                    float ratio = (_action == null) ? 1 : _action(file, pageIndex);

                    Vector3 scale = trackInfo.GetPPTPointScaleWithRatio();
                    scale.x *= ratio;
                    scale.y *= ratio;
                    scale.z *= ratio;
                    gObj.transform.localScale = scale;
                }
            }
        }

        /// <summary>
        /// Null when there is no current file or it has no page at that index.
        /// </summary>
        public SceneTrack GetSceneTrackByPageIndex(int pageIndex)
        {     
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, pageIndex) != null)
            {
                return GetSceneTrackByPage(FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, pageIndex));
            }

            return null;
        }

        /// <summary>
        /// Any index outside the loaded tracks, including -1 or any index when nothing is loaded,
        /// yields a newly built SceneTrack from the default camera and page values. So this never
        /// returns null, and repeated calls for such indices return distinct objects.
        /// </summary>
        public SceneTrack GetSceneTrackByTrackIndex(int trackIndex)
        {
            SceneTrack track = null;
            int sceneTrackCount = SceneTrackManager.Instance.GetSceneTrackCount();
            if (trackIndex >= 0 && trackIndex < sceneTrackCount)
            {
                track = SceneTrackManager.Instance.GetSceneTrack(trackIndex);
            }
            else
            {   //使用默认镜头
                track = new SceneTrack()
                {
                    CamPoint = new CameraPointData
                    {
                        Position = _defaultCameraPos,
                        Rotation = _defaultCameraEulerAngles,
                        FOV = _defaultCameraFieldOfView
                    },
                    PPTPoint = new PPTPointData
                    {
                        Position = _defaultPagePos,
                        Rotation = _defaultPageEulerAngles,
                        Scale = _defaultPageScale
                    }
                };
            }

            return track;
        }

        /// <summary>
        /// Pages without a panorama key resolve through their TrackIndex with the default fallback.
        /// Panorama pages return null when the panorama has no track info at the page's TrackIndex.
        /// </summary>
        public SceneTrack GetSceneTrackByPage(PageInstance page)
        {
            SceneTrack track = null;

            if (page != null)
            {
                if (string.IsNullOrEmpty(page.PanoramaKey))
                {
                    track = GetSceneTrackByTrackIndex(page.TrackIndex);                    
                }
                else
                {//全景镜头

                    // The panorama is created and its texture loaded the first time a key is seen,
                    // so later pages sharing that key reuse it.
                    if (!SceneThemePanoramaMgr.HasPanorama(page.PanoramaKey))
                    {
                        //创建PanoramaManager
                        SceneThemePanoramaMgr.CreatePanorama(page.PanoramaKey);
                        string filePath = ResFactory.Instance.GetFilePathByResourceId(page.PanoramaKey, string.Empty, string.Empty, string.Empty);
                        SceneThemePanoramaMgr.LoadTexture(filePath, page.PanoramaKey);
                    }

                    PanoramaSceneTrackInfo[] trackInfos = SceneThemePanoramaMgr.GetTrackInfos(page.PanoramaKey);
                    if (trackInfos != null && page.TrackIndex >= 0 && page.TrackIndex < trackInfos.Length)
                    {
                        int index = page.TrackIndex;

                        if (index < 0)
                        {
                            index = 0;
                        }

                        PanoramaSceneTrackInfo trackInfo = trackInfos[index];
                        Vector3 pptPointScale = Vector3.one;

                        // The page scale is taken from the regular configured track at the same
                        // index, or from track 0 when the panorama has more entries than there are
                        // configured tracks, then multiplied by the ratio. With no configured
                        // tracks the scale stays one and the ratio is not applied.
                        if (SceneTrackManager.Instance.GetSceneTrackCount() > 0)
                        {
                            FileInstance file = FileManager.Instance.GetFileByPage(page);

                            float ratio = (_action == null) ? 1 : _action(file, FileManager.Instance.GetPageIndex(file, page));
                            if (SceneTrackManager.Instance.GetSceneTrackCount() > index)
                            {
                                pptPointScale = SceneTrackManager.Instance.GetSceneTrack(index).GetPPTPointScaleWithRatio();
                            }
                            else
                            {
                                pptPointScale = SceneTrackManager.Instance.GetSceneTrack(0).GetPPTPointScaleWithRatio();
                            }

                            pptPointScale.x *= ratio;
                            pptPointScale.y *= ratio;
                            pptPointScale.z *= ratio;
                        }

                        // Moves the page along the panorama camera's forward axis by the
                        // page-to-camera distance of the matching regular track. A camera at the
                        // origin with angles (0,0,0) and distance 500 puts the page at (0,0,500);
                        // the page keeps the panorama's own EulerAngles.
                        if (index < SceneTrackManager.Instance.GetSceneTrackCount())
                        {
                            SceneTrack track1 = SceneTrackManager.Instance.GetSceneTrack(page.TrackIndex);
                            float distance = Vector3.Distance(track1.GetPPTPointPos(), track1.GetCameraPos());
                            trackInfo.Position = trackInfo.CameraPosition + Quaternion.Euler(trackInfo.CameraEulerAngles) * (new Vector3(0, 0, distance));
                        }

                        track = new SceneTrack(trackInfo.CameraPosition, trackInfo.CameraEulerAngles, trackInfo.CameraFieldOfView,
                                                trackInfo.Position, trackInfo.EulerAngles, pptPointScale);
                    }
                }
            }

            return track;
        }

        //--------------------事件定义--------------------        
        private readonly WeakAction _onSceneTrackConfigLoaded = new WeakAction();
        /// <summary>
        /// Raised by LoadTrack after SceneTrackManager.Load returns; handlers are kept in a
        /// WeakAction container.
        /// </summary>
        public event Action OnSceneTrackConfigLoaded
        {
            add { _onSceneTrackConfigLoaded.Add(value); }
            remove { _onSceneTrackConfigLoaded.Remove(value); }
        }

        //默认值
        private readonly Vector3 _defaultPagePos = new Vector3(0, 0, -1450);
        /// <summary>
        /// Defaults used when no configured track applies: the page sits at z -1450 and the camera
        /// at z -897, 553 units nearer the origin. Both are turned 180 degrees about y, so the
        /// camera looks along -z toward the page.
        /// </summary>
        private readonly Vector3 _defaultPageEulerAngles = new Vector3(0, 180, 0);
        private readonly Vector3 _defaultPageScale = Vector3.one;

        private readonly Vector3 _defaultCameraPos = new Vector3(0, 0, -897);
        private readonly Vector3 _defaultCameraEulerAngles = new Vector3(0, 180, 0);
        private float _defaultCameraFieldOfView = 60;
    }
}
