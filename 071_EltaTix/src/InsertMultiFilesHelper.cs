/*
 * Turns a batch of file paths into page content. Presentation files (.pptx, .3dpx) are handed to
 * OpenFile.Open. Other files, in normal play mode only, are cached through ResFactory and then
 * built into image, audio, video, 3D model or external-file items. A res spot keyed by a fresh
 * GUID carries the target file and page from the call into the cache callback. There the new items
 * are added to that page, moved to a z below the other page items, resized to fit the camera view
 * of the page's scene track, and reported to ArtificialOperationItem. ItemHelper holds the static
 * sizing and z-layering math.
 */
using System;
using System.Collections.Generic;
using Autofac;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using UnityEngine.Events;
using GalroRo;
using PriviZo.ExtendFileData;
using System.IO;
using GarreLor;
using _3DPPT_IMAGE;
using SylaTec;
using PriviZo.MediaComponent;
using PriviZo.Model;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using UnityEngine;
using UnityEngine.UI;
using ImageLoader = PriviZo.MediaComponent.ImageLoader;
using MathfHelper = BasicOperation.MathfHelper;
namespace EltaTix
{
   
    /// <summary>
    /// Process-wide entry point for inserting several files at once; it keeps no per-call state, so
    /// every insert carries its context through local variables and the res spot.
    /// </summary>
    internal sealed class InsertMultiFiles
    {
        /// <summary>
        /// Created lazily by Instance and never replaced afterwards.
        /// </summary>
        private static InsertMultiFiles instance = null;
        private static object locker = new object();

        //单例模式
        internal static InsertMultiFiles Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each building their
                // own instance.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new InsertMultiFiles();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Private so that Instance is the only way to obtain an object.
        /// </summary>
        private InsertMultiFiles() { }

        /// <summary>
        /// A null or empty list does nothing. Paths are split by extension into presentations and
        /// item files, and empty entries are skipped. Item files are placed only when a current
        /// file and page exist. Otherwise the presentations are opened at once. When items are
        /// placed, presentations are opened only at the end of the cache callback, and only if the
        /// res spot and the cached info list were both found.
        /// </summary>
        public void Insert(List<string> listFiles)
        {
            if (listFiles != null && listFiles.Count > 0)
            {
                List<string> listItemFiles = new List<string>();
                List<string> listPPTFiles = new List<string>();
                for (int i = 0; i < listFiles.Count; i++)
                {
                    string path = listFiles[i];
                    if (!string.IsNullOrEmpty(listFiles[i]))
                    {
                        // The extension is lower-cased, so "A.PPTX" and "a.pptx" both count as
                        // presentations.
                        string ext = Path.GetExtension(path).ToLower();
                        if (ext == ".pptx" || ext == ".3dpx")
                        {
                            listPPTFiles.Add(path);
                        }
                        else
                        {
                            // Outside NORMALPLAY mode, non-presentation files are silently
                            // dropped, so only presentations from the batch can take effect.
                            if (RunEnvironment.Instance.PlayModeType == PlayModeType.NORMALPLAY)
                            {
                                listItemFiles.Add(path);
                            }
                        }
                    }
                }

                // If item files exist but there is no current file or page, this branch is skipped
                // and the else-if below still opens any presentations.
                if (listItemFiles.Count > 0 && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {                   
                    // A new GUID per call keeps concurrent inserts from sharing a res spot.
                    string resspotGuid = Guid.NewGuid().ToString();
                    // The spot records the file and page that are current now. The callback reads
                    // them back from the spot, not from FileManager, so the items go to this page
                    // whatever is current when the callback runs.
                    ResFactorySync.Instance.AddResSpot(resspotGuid, listItemFiles, FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
                    List<BasicModel> listResModel = new List<BasicModel>();
                    for (int i = 0; i < listItemFiles.Count; i++)
                    {
                        // One model per item file, each at LOD0 with no style and no category; the
                        // order matches listItemFiles.
                        BasicModel model = new BasicModel(listItemFiles[i], LODValue.LOD0, ResStyle.NONE, FileCategory.NONE);
                        listResModel.Add(model);
                    }

                    if (listResModel.Count > 0)
                    {
                        // The callback receives one LocalResInfo per cached resource. The code
                        // uses m_filePath as the cached copy to load and m_SourceResPath as the
                        // path the user gave. errMsg is not read.
                        ResFactory.Instance.SaveLocalResAndInfoToCache(listResModel, (List<LocalResInfo> listLocalResInfo, string errMsg) =>
                        {
                            ResSpot resSpot = ResFactorySync.Instance.GetResSpot(resspotGuid);
                            // If the spot is gone or the list is null, nothing is added and no
                            // presentation from this batch is opened.
                            if (resSpot != null && listLocalResInfo != null)
                            {
                                List<BaseInstance> listInstances = new List<BaseInstance>();
                                for (int i = 0; i < listLocalResInfo.Count; i++)
                                {
                                    LocalResInfo item = listLocalResInfo[i];
                                    // Type tests run in a fixed order: image, audio, video, model,
                                    // and anything else becomes an external-file item. A file
                                    // matching several tests takes the first. Any creator that
                                    // returns null, for example because the cached file is
                                    // missing, just leaves that entry out.
                                    if (FileExtendHelper.Instance.IsImageFile(item.m_filePath))
                                    {
                                        BaseInstance baseInstance = CreateImageItem(item.m_ResourceId, item.m_filePath);
                                        if (baseInstance != null)
                                        {
                                            listInstances.Add(baseInstance);
                                        }
                                    }
                                    else if (FileExtendHelper.Instance.IsAudioFile(item.m_filePath))
                                    {
                                        // The title shown for audio comes from the file name of
                                        // the original source path, not from the cached copy's
                                        // name.
                                        string fileTitle = Path.GetFileName(item.m_SourceResPath);
                                        BaseInstance baseInstance = CreateAudioItem(item.m_ResourceId, item.m_filePath, fileTitle);
                                        if (baseInstance != null)
                                        {
                                            listInstances.Add(baseInstance);
                                        }
                                    }
                                    else if (FileExtendHelper.Instance.IsVideoFile(item.m_filePath))
                                    {
                                        BaseInstance baseInstance = CreateVideoItem(item.m_ResourceId, item.m_filePath);
                                        if (baseInstance != null)
                                        {
                                            listInstances.Add(baseInstance);
                                        }
                                    }
                                    else if (FileExtendHelper.Instance.IsModelFile(item.m_filePath))
                                    {
                                        // The count passed is the number of all item files in the
                                        // batch, not just the models. With two images and one
                                        // model, the model receives 3.
                                        BaseInstance baseInstance = Create3DModelItem(item.m_ResourceId, item.m_filePath, listItemFiles.Count);
                                        if (baseInstance != null)
                                        {
                                            listInstances.Add(baseInstance);
                                        }                                     
                                    }
                                    else
                                    {
                                        string fileTitle = Path.GetFileName(item.m_SourceResPath);
                                        BaseInstance baseInstance = CreateExternalFileItem(item.m_ResourceId, item.m_filePath, fileTitle);
                                        if (baseInstance != null)
                                        {
                                            listInstances.Add(baseInstance);
                                        }
                                    }
                                }

                                // The res spot is cleared only when at least one item was built;
                                // if every creator returned null, the spot is left registered.
                                if (listInstances.Count > 0)
                                {
                                    ResFactorySync.Instance.ClearResSpot(resspotGuid);
                                    // Items are added to the page before layering and sizing, so
                                    // their Root objects exist under the page when positions and
                                    // sizes are computed.
                                    FileManager.Instance.AddItem(resSpot.File, resSpot.Page, listInstances);
                                    for (int i = 0; i < listInstances.Count; i++)
                                    {
                                        // Each new item gets a z just below the lowest z among the
                                        // page's other items. Items later in the loop are compared
                                        // against whatever z values are already set.
                                        ItemHelper.AdaptionPosition(listInstances[i], resSpot.Page.ListItems);
                                        // The track is looked up for the recorded page; the sizing
                                        // math uses its camera pose, so an item fits the view of
                                        // its own page. Video items are not sized here: a callback
                                        // on their player sizes them from the video dimensions
                                        // once loading finishes.
                                        var trackInfo = SceneTrackController.Instance.GetSceneTrackByPage(resSpot.Page);
                                        if (listInstances[i] is _3DPPT_IMAGE.ItemImageComp)
                                        {
                                            // Images are sized from their texture or file pixels.
                                            // A delayed page snapshot is requested for every image
                                            // inserted.
                                            AdaptationImageSize(listInstances[i] as _3DPPT_IMAGE.ItemImageComp, trackInfo);
                                            SnapshotHelper.SnapshotPageDelay(resSpot.Page, 0.2f);
                                        }
                                        else if (listInstances[i] is PriviZo.ExtendFileData.ItemExtendFile)
                                        {
                                            // External-file items draw into a child RawImage, so
                                            // the child object is resized while the parent
                                            // instance is synced. If the texture is still null,
                                            // the size stays 0×0 and AdaptionSize returns without
                                            // changing anything.
                                            RawImage rawImage = listInstances[i].Root.GetComponentInChildren<RawImage>();
                                            if (rawImage != null)
                                            {
                                                float sx = 0f;
                                                float sy = 0f;
                                                if (rawImage.texture != null)
                                                {
                                                    sx = rawImage.texture.width;
                                                    sy = rawImage.texture.height;
                                                }
                                                ItemHelper.AdaptionSize(listInstances[i], rawImage.gameObject, new Vector2(sx, sy), trackInfo);
                                            }
                                        }
                                        else if (listInstances[i] is PriviZo.MediaComponent.ItemVideo)
                                        {
                                            (listInstances[i] as PriviZo.MediaComponent.ItemVideo).VideoPlayer.SetAfterLoadCallback((itemVedio)=> { ItemHelper.AdaptionSize(itemVedio, itemVedio.VideoPlayer.GetVideoSize(), trackInfo); });
                                        }
                                        else if (listInstances[i] is PriviZo.Model.ItemModel)
                                        {
                                            // 3D models are not fitted to the view. They take a
                                            // position from ItemPositionManager for this page, and
                                            // SyncData stores it in the item's data.
                                            listInstances[i].Root.transform.localPosition = DependencyInjection.Container.Resolve<ItemPositionManager>().AddThreeDItemPosition(resSpot.Page);
                                            listInstances[i].SyncData();
                                            DependencyInjection.Container.Resolve<ItemPositionManager>().IsInView(listInstances[i].Root.transform.position);
                                        }
                                       
                                    }
                                    // Called once with the whole batch, after all layering and
                                    // sizing is done.
                                    DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItems(resSpot.File, resSpot.Page, listInstances);
                                }

                                // Presentations are opened only after the inserted items have been
                                // handled, one call per path in list order.
                                if (listPPTFiles.Count > 0)
                                {
                                    for (int i = 0; i < listPPTFiles.Count; i++)
                                    {
                                        OpenFile.Open(listPPTFiles[i], OnBeforeOpenFile);
                                    }
                                }
                            }
                        });
                    }
                }
                else if (listPPTFiles.Count > 0)
                {
                    for (int i = 0; i < listPPTFiles.Count; i++)
                    {
                        OpenFile.Open(listPPTFiles[i], OnBeforeOpenFile);
                    }
                }
            }
        }


        /// <summary>
        /// Passed to OpenFile.Open for each presentation. In PlayForEditor mode it closes whatever
        /// file is current; in any other mode it does nothing.
        /// </summary>
        private void OnBeforeOpenFile()
        {
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.PlayForEditor)
            {
                //关闭编辑窗口中的文件
                if (FileManager.Instance.CurrentFile != null)
                {
                    CloseFile.Close(FileManager.Instance.CurrentFile);
                }
            }
        }

        /// <summary>
        /// Works out the image's pixel size and hands it to ItemHelper.AdaptionSize. The RawImage
        /// is looked up on Root itself, not on its children, and nothing happens without one. A
        /// loaded texture gives the size directly. Otherwise GIFs are measured through
        /// System.Drawing and other formats through ImageLoader. If the measure comes back 0×0, the
        /// sizing call does nothing.
        /// </summary>
        private void AdaptationImageSize(ItemImageComp itemImage, SceneTrack trackInfo)
        {
            if (itemImage.Root != null)
            {
                RawImage rawImage = itemImage.Root.GetComponent<RawImage>();
                if (rawImage != null)
                {
                    float sx = 0f;
                    float sy = 0f;
                    if (rawImage.texture != null)
                    {
                        sx = rawImage.texture.width;
                        sy = rawImage.texture.height;
                    }
                    else
                    {                        
                        if (Path.GetExtension(itemImage.ImageFile).ToLower() == ".gif")
                        {
                            // The System.Drawing image is used only for its width and height and
                            // is disposed right after.
                            System.Drawing.Image img = System.Drawing.Image.FromFile(itemImage.ImageFile);
                            if (img != null)
                            {
                                sx = img.Width;
                                sy = img.Height;
                                img.Dispose();
                            }
                        }
                        else
                        {
                            Vector2 size = ImageLoader.Instance.GetImageSize(itemImage.ImageFile);
                            sx = size.x;
                            sy = size.y;
                        }                                
                    }
                    ItemHelper.AdaptionSize(itemImage, new Vector2(sx, sy), trackInfo);
                }
            }
        }

        /// <summary>
        /// 创建图片对象
        /// </summary>
        /// <param name="resId"></param>
        /// <param name="resPath"></param>
        /// <returns></returns>
        private BaseInstance CreateImageItem(string resId, string resPath)
        {
            // Returns null, and the caller skips the file, when the id or path is empty or the
            // cached file does not exist. Otherwise it builds an image item at the local origin
            // with no rotation and unit scale, a 400×400 default size, no frame id, and ResFile
            // pointing at the cached resource id.
            BaseInstance baseInstance = null;
            if (!string.IsNullOrEmpty(resId) && !string.IsNullOrEmpty(resPath) && File.Exists(resPath))
            {
                ItemDataImage itemData = new ItemDataImage();
                itemData.AbsolutePath = resPath;
                itemData.LocalPosition = Vector3.zero;
                itemData.LocalRotation = Vector3.zero;
                itemData.LocalScale = Vector3.one;
                itemData.Height = 400;
                itemData.Width = 400;
                itemData.Frameid = string.Empty;
                itemData.ResFile = resId;
                baseInstance = ItemInstanceFactory.CreateItemInstanceByItemData(itemData, 1, false);
            }

            return baseInstance;
        }

        /// <summary>
        /// 创建视频对象
        /// </summary>
        /// <param name="resId"></param>
        /// <param name="resPath"></param>
        /// <returns></returns>
        private BaseInstance CreateVideoItem(string resId, string resPath)
        {
            // Returns null under the same guard as the image creator. Otherwise it builds a video
            // item that starts on click, placed at the local origin with identity rotation and
            // unit scale, and linked to the resource id.
            BaseInstance baseInstance = null;
            if (!string.IsNullOrEmpty(resId) && !string.IsNullOrEmpty(resPath) && File.Exists(resPath))
            {
                ItemDataVideo itemData = new ItemDataVideo();
                itemData.AbsolutePath = resPath;
                itemData.StartSetting = PLAYING_SETTING.CLICK_TO_PLAY;
                itemData.MediaMode = MEDIA_MODE.ONLY_AUDIO;
                itemData.LocalPosition = Vector3.zero;
                itemData.LocalRotation = Vector3.zero;
                itemData.LocalScale = Vector3.one;
                itemData.ResFile = resId;
                baseInstance = ItemInstanceFactory.CreateItemInstanceByItemData(itemData, 1, false);
            }
            return baseInstance;
        }

        /// <summary>
        /// 创建音频对象
        /// </summary>
        /// <param name="resId"></param>
        /// <param name="resPath"></param>
        /// <param name="fileTitle"></param>
        /// <returns></returns>
        private BaseInstance CreateAudioItem(string resId, string resPath, string fileTitle)
        {
            // Returns null under the same guard. Otherwise it builds an audio item that starts on
            // click at full volume, with a zero control timer. It does not loop, does not hide
            // while playing and does not play across pages. It is placed at the local origin and
            // labelled with the given title.
            BaseInstance baseInstance = null;
            if (!string.IsNullOrEmpty(resId) && !string.IsNullOrEmpty(resPath) && File.Exists(resPath))
            {
                ItemDataAudio itemData = new ItemDataAudio();
                itemData.isCrossPPTPlay = false;
                itemData.isHideWhenPlay = false;
                itemData.isLoop = false;
                itemData.startType = AudioStartType.click;
                itemData.volume = 1f;
                itemData.controlTimer = 0f;
                itemData.LocalPosition = Vector3.zero;
                itemData.LocalRotation = Vector3.zero;
                itemData.LocalScale = Vector3.one;
                itemData.fileTitle = fileTitle;
                itemData.AbsolutePath = resPath;
                itemData.ResFile = resId;
                baseInstance = ItemInstanceFactory.CreateItemInstanceByItemData(itemData, 1, false);
            }
            return baseInstance;
        }

        /// <summary>
        /// nTotalNum is written into the model data and also passed to the factory, unlike the
        /// other creators, which pass 1. The model is marked with ModelProgres.YES, and no position
        /// is set here because Insert places models through ItemPositionManager.
        /// </summary>
        private BaseInstance Create3DModelItem(string resId, string resPath, int nTotalNum = 1)
        {
            BaseInstance baseInstance = null;
            if (!string.IsNullOrEmpty(resId) && !string.IsNullOrEmpty(resPath) && File.Exists(resPath))
            {
                ItemDataModel item = new ItemDataModel();
                string temResPath = resPath;
                // Extended-format models are copied into a per-resource folder of the temp model
                // directory under their own file name. A file already there for that resource is
                // reused, not overwritten. If the copy fails, the original path is used.
                if (ItemModel.CheckIsExtendFile(resPath))
                {
                    // The base temp directory is created only when the setting names one. If it is
                    // empty, Path.Combine below yields a path relative to the working directory.
                    if (!string.IsNullOrEmpty(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory) && !Directory.Exists(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory))
                    {
                        Directory.CreateDirectory(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory);
                    }
                    // The copy goes into a folder named after the resource id. With temp directory
                    // T, id abc and source …/m.fbx, the target is T/abc/m.fbx, so files of the
                    // same name from different resources do not collide.
                    temResPath = Path.Combine(PublicSettingManager.Instance.PublicSettingModel.temp3DModelDirectory, resId, Path.GetFileName(resPath));
                    try
                    {
                        // GetDirectoryName gives the per-resource folder, which is created before
                        // copying because File.Copy does not create folders.
                        Directory.CreateDirectory(Path.GetDirectoryName(temResPath));
                        if (!File.Exists(temResPath))
                        {
                            File.Copy(resPath, temResPath);
                        }
                    }
                    catch
                    {
                        temResPath = resPath;
                    }
                }
                item.AbsolutePath = temResPath;
                item.ResFile = resId;
                item.nTotalNum = nTotalNum;
                item.modelProgres = ItemDataModel.ModelProgres.YES;
                baseInstance = ItemInstanceFactory.CreateItemInstanceByItemData(item, nTotalNum, false);
            }
            return baseInstance;
        }

        /// <summary>
        /// Returns null under the same guard as the other creators. Otherwise it builds a generic
        /// file item at the local origin, storing fileTitle, the original source file name, as its
        /// display name.
        /// </summary>
        private BaseInstance CreateExternalFileItem(string resId, string resPath, string fileTitle)
        {
            BaseInstance baseInstance = null;
            if (!string.IsNullOrEmpty(resId) && !string.IsNullOrEmpty(resPath) && File.Exists(resPath))
            {
                ItemDataExtendFile item = new ItemDataExtendFile();
                item.AbsolutePath = resPath;
                item.LocalPosition = Vector3.zero;
                item.LocalRotation = Vector3.zero;
                item.LocalScale = Vector3.one;
                item.ResFile = resId;
                item.fileName = fileTitle;
                baseInstance = ItemInstanceFactory.CreateItemInstanceByItemData(item, 1, false);
            }
            return baseInstance;
        }
    }


    /// <summary>
    /// Stateless helpers shared by the insert flow and other callers. Every size method ends in
    /// SyncData, so the computed size is written back to the item's data.
    /// </summary>
    [RegisterAttribute(Singleton = true)]
    public static class ItemHelper
    {
        /// <summary>
        /// The z gap put between a layered item and the lowest existing item.
        /// </summary>
        private static float zFightingOffset = 1.0f;
        /// <summary>
        /// Created once when the class is first used and never destroyed. The size methods
        /// overwrite its position and rotation with a track's camera pose on each call, so its pose
        /// only means something during the call that set it.
        /// </summary>
        private static GameObject objTrack = new GameObject("TrackPos");
        /// <summary>
        /// 让对象在最远的可视范围内显示
        /// </summary>
        /// <param name="ins"></param>
        /// <param name="originSize"></param>
        /// <param name="trackInfo"></param>
        /// <param name="maxScreenRatio"></param>
        public static void AdaptionSize(BaseInstance ins, Vector2 originSize, SceneTrack trackInfo, float maxScreenRatio = 0.6f)
        {
            if (ins==null||ins.Root == null || originSize.Equals(Vector2.zero) || maxScreenRatio <= 0)
            {
                return;
            }
            Vector2 size = GetAdaptionSize(originSize, ins.Root.transform.position, trackInfo, maxScreenRatio);
            RectTransform rt = ins.Root.GetComponent<RectTransform>();
            if (rt != null)
            {
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
            }
            else
            {
                ins.Root.transform.localScale = new Vector3(size.x, size.y, 1f);
            }

            ins.SyncData();
        }

        /// <summary>
        /// Same as the Root-sizing AdaptionSize, except that the camera pose comes from the given
        /// page's track and the size math is done by GetAdaptionSizeByPage.
        /// </summary>
        public static void AdaptionSizeByPage(BaseInstance ins, PageInstance page, Vector2 originSize, float maxScreenRatio = 0.6f)
        {
            if (ins == null || ins.Root == null || originSize.Equals(Vector2.zero) || maxScreenRatio <= 0)
            {
                return;
            }
            Vector2 size = GetAdaptionSizeByPage(page,originSize, ins.Root.transform.position, maxScreenRatio);
            RectTransform rt = ins.Root.GetComponent<RectTransform>();
            if (rt != null)
            {
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
            }
            else
            {
                ins.Root.transform.localScale = new Vector3(size.x, size.y, 1f);
            }

            ins.SyncData();
        }

        /// <summary>
        /// 设置写真、视频、模型等大小
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="target"></param>
        /// <param name="originSize"></param>
        /// <param name="trackInfo"></param>
        /// <param name="maxScreenRatio"></param>
        public static void AdaptionSize(BaseInstance instance, GameObject target, Vector2 originSize, SceneTrack trackInfo,float maxScreenRatio = 0.6f)
        {
            if (instance == null || target == null || originSize.Equals(Vector2.zero) || maxScreenRatio <= 0)
            {
                return;
            }
            Vector2 size = GetAdaptionSize(originSize, target.transform.position, trackInfo, maxScreenRatio);
            RectTransform rt = target.GetComponent<RectTransform>();
            if (rt != null)
            {
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
            }
            else
            {
                target.transform.localScale = new Vector3(size.x, size.y, 1f);
            }         
            instance.SyncData();
        }

        /// <summary>
        /// 获取可视的最大尺寸
        /// </summary>
        /// <param name="originSize"></param>
        /// <param name="itemPosition"></param>
        /// <param name="trackInfo"></param>
        /// <param name="maxScreenRatio"></param>
        /// <returns></returns>
        public static Vector2 GetAdaptionSize(Vector2 originSize, Vector3 itemPosition, SceneTrack trackInfo, float maxScreenRatio = 0.6f)
        {
            // Starts from the pixel size and returns it unchanged if the projection below fails. A
            // null trackInfo falls back to the current page's track. When a track is found, its
            // camera position, rotation and FOV replace the main camera's, but the aspect ratio
            // always comes from the main camera.
            Vector2 size = originSize;
            Vector3 proj = Vector3.zero;
            Transform mainCameraTransform = CameraManager.MainCamera.transform;
            float fOV = CameraManager.MainCamera.fieldOfView;
            float aspect = CameraManager.MainCamera.aspect;
            if (trackInfo == null)
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    trackInfo = SceneTrackController.Instance.GetSceneTrackByPage(FileManager.Instance.CurrentFile.CurrentPage);
                }
            }
            if (trackInfo != null)
            {
                objTrack.transform.position = trackInfo.GetCameraPos();
                objTrack.transform.localEulerAngles = trackInfo.GetCameraRot();
                mainCameraTransform = objTrack.transform;
                fOV = trackInfo.GetCameraFOV();
            }

            //投影点
            if (MathfHelper.CalPlaneLineIntersectPoint(mainCameraTransform.forward, mainCameraTransform.position, mainCameraTransform.forward, itemPosition, out proj))
            {
                //目标平面与相机的距离
                float distance = Vector3.Distance(proj, itemPosition);
                //计算目标平面四个角（左上，左下，右下，右上）
                Vector3[] corners = Tools.GetCorners(mainCameraTransform, fOV, aspect, distance);
                //计算目标平面大小
                float height = Vector3.Distance(corners[0], corners[1]);
                float width = Vector3.Distance(corners[0], corners[2]);
                // The page scale is read from the current file's current page root. The result is
                // divided by it at the end, so the size is expressed in the page's local units.
                Vector3 lossyScale = FileManager.Instance.CurrentFile.CurrentPage.Root.transform.lossyScale;
                // Compares the pixel size against the screen in pixels. With a 1920×1080 screen
                // and ratio 0.6, anything up to 1152×648 takes the first branch. There, pixels map
                // linearly onto the view plane: 800 px wide on a view 10 units wide gives 800 /
                // (1920 / 10) ≈ 4.17 units.
                if (size.x <= Screen.width * maxScreenRatio && size.y <= Screen.height * maxScreenRatio)
                {
                    //计算目标大小
                    size.x = size.x / (Screen.width / width);
                    size.y = size.y / (Screen.height / height);
                }
                else
                {
                    // Larger sources are first scaled by the page scale and then capped at ratio ×
                    // view size, keeping the aspect ratio. Example: 3000×1000 on a 10×5.625 view
                    // with scale 1 gives caps 6×3.375. Both sides exceed them, and width exceeds
                    // more (500 vs about 296), so the result is 6×2.
                    float maxRatiowidth = width * maxScreenRatio;
                    float maxRatioheight = height * maxScreenRatio;
                    size.x *= lossyScale.x;
                    size.y *= lossyScale.y;
                    if (size.x > maxRatiowidth && size.y > maxRatioheight)
                    {
                        // When both sides are over the cap, the side that exceeds its cap by the
                        // larger factor is clamped, and the other side follows from the aspect
                        // ratio. That keeps both sides within the caps.
                        if (size.x / maxRatiowidth >= size.y / maxRatioheight)
                        {
                            size.y = maxRatiowidth / (size.x / size.y);
                            size.x = maxRatiowidth;
                        }
                        else
                        {
                            size.x = maxRatioheight * (size.x / size.y);
                            size.y = maxRatioheight;
                        }
                    }
                    else if (size.x > maxRatiowidth)
                    {
                        size.y = maxRatiowidth / (size.x / size.y);
                        size.x = maxRatiowidth;
                    }
                    else if (size.y > maxRatioheight)
                    {
                        size.x = maxRatioheight * (size.x / size.y);
                        size.y = maxRatioheight;
                    }
                }

                // Both branches end here, so even the first branch's result is divided by the page
                // scale.
                size.x /= lossyScale.x;
                size.y /= lossyScale.y;
            }
            return size;
        }

        /// <summary>
        /// Same algorithm as GetAdaptionSize, but the page's track supplies only the camera
        /// position and rotation. FOV and aspect always come from the main camera, and the screen
        /// size comes from ScreenResolutionHelper instead of Screen.
        /// </summary>
        public static Vector2 GetAdaptionSizeByPage(PageInstance page, Vector2 originSize, Vector3 itemPosition, float maxScreenRatio = 0.6f)
        {
            Vector2 size = originSize;
            Vector3 proj = Vector3.zero;
            Transform mainCameraTransform = CameraManager.MainCamera.transform;
            // With no page, or no track for it, the real main camera transform is used.
            if (page != null)
            {
                SceneTrack track = SceneTrackController.Instance.GetSceneTrackByPage(page);
                if (track != null)
                {
                    objTrack.transform.position = track.GetCameraPos();
                    objTrack.transform.localEulerAngles = track.GetCameraRot();
                    mainCameraTransform = objTrack.transform;
                }
            }

            //投影点
            if (MathfHelper.CalPlaneLineIntersectPoint(mainCameraTransform.forward, mainCameraTransform.position, mainCameraTransform.forward, itemPosition, out proj))
            {
                //目标平面与相机的距离
                float distance = Vector3.Distance(proj, itemPosition);
                //计算目标平面四个角（左上，左下，右下，右上）
                Vector3[] corners = Tools.GetCorners(mainCameraTransform, CameraManager.MainCamera.fieldOfView, CameraManager.MainCamera.aspect, distance);
                //计算目标平面大小
                float height = Vector3.Distance(corners[0], corners[1]);
                float width = Vector3.Distance(corners[0], corners[2]);
                Vector3 lossyScale = new Vector3();
                if (page!=null) lossyScale = page.Root.transform.lossyScale;
                // Here the pixel threshold and the pixel-to-unit ratio use
                // ScreenResolutionHelper's width and height. With a 1920-wide resolution, an
                // origin up to 1152 px wide at ratio 0.6 maps linearly onto the view.
                if (size.x <= ScreenResolutionHelper.ScreenWidth * maxScreenRatio && size.y <= ScreenResolutionHelper.ScreenHeight * maxScreenRatio)
                {
                    //计算目标大小
                    size.x = size.x / (ScreenResolutionHelper.ScreenWidth / width);
                    size.y = size.y / (ScreenResolutionHelper.ScreenHeight / height);
                }
                else
                {
                    // The caps and aspect-preserving clamp are the same as in GetAdaptionSize,
                    // using this page's scale instead of the current page's.
                    float maxRatiowidth = width * maxScreenRatio;
                    float maxRatioheight = height * maxScreenRatio;
                    size.x *= lossyScale.x;
                    size.y *= lossyScale.y;
                    if (size.x > maxRatiowidth && size.y > maxRatioheight)
                    {
                        if (size.x / maxRatiowidth >= size.y / maxRatioheight)
                        {
                            size.y = maxRatiowidth / (size.x / size.y);
                            size.x = maxRatiowidth;
                        }
                        else
                        {
                            size.x = maxRatioheight * (size.x / size.y);
                            size.y = maxRatioheight;
                        }
                    }
                    else if (size.x > maxRatiowidth)
                    {
                        size.y = maxRatiowidth / (size.x / size.y);
                        size.x = maxRatiowidth;
                    }
                    else if (size.y > maxRatioheight)
                    {
                        size.x = maxRatioheight * (size.x / size.y);
                        size.y = maxRatioheight;
                    }
                }

                size.x /= lossyScale.x;
                size.y /= lossyScale.y;
            }
            return size;
        }

        /// <summary>
        /// 对多个物体重叠做出z轴调整位置
        /// </summary>
        /// <param name="instances"></param>
        /// <param name="listPageItems"></param>
        public static void AdaptionPosition(List<BaseInstance> instances, List<BaseInstance> listPageItems)
        {
            // Does nothing unless both lists are non-empty. Items are layered one after another,
            // so each item is compared against the z values the page items hold at that moment;
            // entries with a null item or Root are skipped.
            if (instances != null && instances.Count > 0 && listPageItems != null && listPageItems.Count > 0)
            {
                for (int i = 0; i < instances.Count; i++)
                {
                    BaseInstance item = instances[i];
                    if (item != null && item.Root != null)
                    {
                        AdaptionPosition(item, listPageItems);
                    }
                }
            }
        }

        /// <summary>
        /// 对单个物体重叠做出z轴调整位置
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="listPageItems"></param>
        public static void AdaptionPosition(BaseInstance instance, List<BaseInstance> listPageItems)
        {
            // Finds the lowest local z among the other page items that are at or below the item's
            // own z, ignoring null entries and the item itself. If one exists, the item moves to
            // that z minus zFightingOffset, and its x and y stay unchanged. Example: own z 0,
            // others at 0 and -2 → z becomes -3. If every other item has a higher z, the item
            // stays put.
            if (instance !=null && instance.Root!=null && listPageItems!=null && listPageItems.Count>0)
            {
                float refZ = instance.Root.transform.localPosition.z;
                bool isSpecial = false;
                for (int i = 0; i < listPageItems.Count; i++)
                {
                    BaseInstance other = listPageItems[i];
                    if (other!=null && other.Root!=null && other!=instance)
                    {
                        // Using <= means an item at exactly the same z also counts, so two items
                        // sharing a depth are always separated.
                        if (other.Root.transform.localPosition.z<=refZ)
                        {
                            refZ = other.Root.transform.localPosition.z;
                            isSpecial = true;
                        }
                    }
                }
                if (isSpecial)
                {
                    instance.Root.transform.localPosition = new Vector3(instance.Root.transform.localPosition.x, instance.Root.transform.localPosition.y, refZ - zFightingOffset);
                }
            }
        }

    }
}
